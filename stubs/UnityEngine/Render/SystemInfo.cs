// Unity engine stand-in: SystemInfo, plain values describing this machine; the graphics device is the stand-in itself.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Processor, memory and operating system come from this machine. The graphics device is the
    /// stand-in, which draws nothing but accepts image effects, render textures and shadows as a
    /// desktop player of the time would.
    /// </summary>
    public static class SystemInfo
    {
        private static string processor;

        /// <summary>e.g. "Linux 6.1.0-18-amd64 #1 SMP ... 64bit".</summary>
        public static string operatingSystem {
            get { return RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : " 32bit"); }
        }

        /// <summary>The processor's model name where the system tells it, otherwise its architecture.</summary>
        public static string processorType {
            get {
                if (processor == null) processor = ReadProcessorName();
                return processor;
            }
        }

        public static int processorCount { get { return Environment.ProcessorCount; } }

        /// <summary>Memory available to this process, in megabytes.</summary>
        public static int systemMemorySize {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L)); }
        }

        /// <summary>No graphics memory: nothing is drawn.</summary>
        public static int graphicsMemorySize { get { return 0; } }

        public static string graphicsDeviceName { get { return "Stand-in"; } }

        public static string graphicsDeviceVendor { get { return "Stand-in"; } }

        public static string graphicsDeviceVersion { get { return "Stand-in (nothing is drawn)"; } }

        public static bool supportsShadows { get { return true; } }

        public static bool supportsRenderTextures { get { return true; } }

        public static bool supportsImageEffects { get { return true; } }

        public static bool supportsVertexPrograms { get { return true; } }

        private static string ReadProcessorName() {
            try {
                if (File.Exists("/proc/cpuinfo")) {
                    foreach (string line in File.ReadAllLines("/proc/cpuinfo")) {
                        if (line.StartsWith("model name")) {
                            int colon = line.IndexOf(':');
                            if (colon >= 0) return line.Substring(colon + 1).Trim();
                        }
                    }
                }
            } catch (IOException) {
            } catch (UnauthorizedAccessException) {
            }
            return RuntimeInformation.ProcessArchitecture.ToString();
        }
    }
}
