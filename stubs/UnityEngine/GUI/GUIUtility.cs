// Unity engine stand-in: GUIUtility, control ids, hot and keyboard control, point conversion and GUI.matrix helpers.
namespace UnityEngine
{
    /// <summary>Helpers for GUI code: control ids, hot control, coordinates, rotating and scaling GUI.matrix.</summary>
    public static class GUIUtility
    {
        /// <summary>The control being dragged (set and cleared by the scripts).</summary>
        public static int hotControl { get; set; }

        /// <summary>A control id, the same for the same call order in each pass.</summary>
        public static int GetControlID(int hint, FocusType focus) { return GUIRecorder.NextControlId(); }

        /// <summary>A point of the current group in screen coordinates.</summary>
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) {
            return GUIRecorder.ToScreen(guiPoint);
        }

        /// <summary>Rotates GUI.matrix by angle degrees around a pivot (current group coordinates).</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
            Vector2 p = GUIToScreenPoint(pivotPoint);
            Vector3 pivot = new Vector3(p.x, p.y, 0f);
            GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), new Vector3(1f, 1f, 1f))
                       * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f))
                       * GUI.matrix;
        }

        /// <summary>Scales GUI.matrix around a pivot (current group coordinates).</summary>
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) {
            Vector2 p = GUIToScreenPoint(pivotPoint);
            GUI.matrix = Matrix4x4.TRS(new Vector3(p.x, p.y, 0f), Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                       * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0f), Quaternion.identity, new Vector3(1f, 1f, 1f))
                       * GUI.matrix;
        }
    }
}
