// Replacement for the RobotsTxt library, which no registry serves: only what
// Crawler/FilterRobotsTxt calls, parsing robots.txt for real.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RobotsTxt
{
    /// <summary>
    /// The rules of one robots.txt: User-agent groups with their Allow and Disallow paths.
    /// </summary>
    public class Robots
    {
        /// <summary>
        /// One group: the user agents it names and its rules (true for Allow, false for Disallow).
        /// </summary>
        private class Group
        {
            public List<string> agents = new List<string>();
            public List<KeyValuePair<string, bool>> rules = new List<KeyValuePair<string, bool>>();
        }

        private List<Group> groups = new List<Group>();

        /// <summary>
        /// True when some group disallows a path; an empty Disallow disallows nothing.
        /// </summary>
        public bool IsAnyPathDisallowed
        {
            get { return groups.Any(g => g.rules.Any(r => !r.Value)); }
        }

        /// <summary>
        /// Parses the given robots.txt content.
        /// </summary>
        public Robots(string content)
        {
            Group group = null;
            foreach (string rawLine in (content ?? "").Split('\n'))
            {
                string line = rawLine;
                int comment = line.IndexOf('#');
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                string field = line.Substring(0, colon).Trim().ToLowerInvariant();
                string value = line.Substring(colon + 1).Trim();

                if (field == "user-agent")
                {
                    // Consecutive User-agent lines share one group; one after a rule starts a new one.
                    if (group == null || group.rules.Count > 0)
                    {
                        group = new Group();
                        groups.Add(group);
                    }
                    group.agents.Add(value.ToLowerInvariant());
                }
                else if ((field == "allow" || field == "disallow") && group != null && value.Length > 0)
                {
                    group.rules.Add(new KeyValuePair<string, bool>(value, field == "allow"));
                }
            }
        }

        /// <summary>
        /// Parses the given robots.txt content.
        /// </summary>
        public static Robots Load(string content)
        {
            return new Robots(content);
        }

        /// <summary>
        /// Whether the user agent may fetch the path (a whole URL or a path). The rules of the
        /// groups naming the user agent apply, else those of "*"; the longest matching rule
        /// wins, Allow on a tie; with no matching rule the path is allowed.
        /// </summary>
        public bool IsPathAllowed(string userAgent, string path)
        {
            Uri uri;
            if (Uri.TryCreate(path, UriKind.Absolute, out uri))
            {
                path = uri.PathAndQuery;
            }
            string agent = (userAgent ?? "").ToLowerInvariant();
            List<Group> matching = groups.Where(g => g.agents.Any(a => a != "*" && agent.Contains(a))).ToList();
            if (matching.Count == 0)
            {
                matching = groups.Where(g => g.agents.Contains("*")).ToList();
            }

            int bestLength = -1;
            bool allowed = true;
            foreach (KeyValuePair<string, bool> rule in matching.SelectMany(g => g.rules))
            {
                if (matches(rule.Key, path) && (rule.Key.Length > bestLength || (rule.Key.Length == bestLength && rule.Value)))
                {
                    bestLength = rule.Key.Length;
                    allowed = rule.Value;
                }
            }
            return allowed;
        }

        /// <summary>
        /// A rule is a path prefix, in which '*' stands for any characters and a final '$' ends
        /// the path.
        /// </summary>
        private static bool matches(string rule, string path)
        {
            string pattern = "^" + Regex.Escape(rule).Replace(@"\*", ".*");
            if (pattern.EndsWith(@"\$"))
            {
                pattern = pattern.Substring(0, pattern.Length - 2) + "$";
            }
            return Regex.IsMatch(path, pattern);
        }
    }
}
