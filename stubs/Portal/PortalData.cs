// Stand-in for the web portal's database: what the portal stand-in records and answers from, kept as JSON in its data file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Portal
{
    /// A player the portal knows: the registered ones of its user list and those that changed their name.
    public class PlayerRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        /// In the user list: the web session answers RegisteredUser for this name.
        public bool Registered { get; set; }
    }

    /// An award; counts names what is counted for it (webSessions, playSessions, wins, hiScores).
    public class AwardRecord
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public int Points { get; set; }
        public string Counts { get; set; }
        public int Required { get; set; }
    }

    /// A posted record (client, game session, play session, status, performance sample): its id and fields.
    public class PostRecord
    {
        public int Id { get; set; }
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();
    }

    /// A web session (WebPlayer.aspx): the player it was resolved to and its pings.
    public class LoggingRecord
    {
        public int Id { get; set; }
        public int PlayerId { get; set; }
        public int SentId { get; set; }
        public int AuthID01 { get; set; }
        public int AuthID02 { get; set; }
        public string Name { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public int Pings { get; set; }
    }

    public class HiScoreRecord
    {
        public int PlayerId { get; set; }
        public string Code { get; set; }
        public float Value { get; set; }
    }

    public class GrantRecord
    {
        public int PlayerId { get; set; }
        public string Award { get; set; }
    }

    public class PortalData
    {
        public int PingSeconds { get; set; } = 30;
        public List<PlayerRecord> Players { get; set; } = new List<PlayerRecord>();
        public List<AwardRecord> Awards { get; set; } = new List<AwardRecord>();
        public List<PostRecord> Clients { get; set; } = new List<PostRecord>();
        public List<PostRecord> GameSessions { get; set; } = new List<PostRecord>();
        public List<PostRecord> PlaySessions { get; set; } = new List<PostRecord>();
        public List<PostRecord> PlaySessionStatus { get; set; } = new List<PostRecord>();
        public List<PostRecord> Performance { get; set; } = new List<PostRecord>();
        public List<LoggingRecord> Loggings { get; set; } = new List<LoggingRecord>();
        public List<HiScoreRecord> HiScores { get; set; } = new List<HiScoreRecord>();
        public List<GrantRecord> Granted { get; set; } = new List<GrantRecord>();

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions {
            WriteIndented = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };

        /// Reads the file, else the seed, else starts empty.
        public static PortalData Load(string file, string seed)
        {
            string from = File.Exists(file) ? file : (seed != null && File.Exists(seed) ? seed : null);
            if (from == null) return new PortalData();
            return JsonSerializer.Deserialize<PortalData>(File.ReadAllText(from), options) ?? new PortalData();
        }

        public void Save(string file)
        {
            File.WriteAllText(file, JsonSerializer.Serialize(this, options));
        }
    }
}
