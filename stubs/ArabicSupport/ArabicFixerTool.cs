// Stand-in for the ArabicSupport library's worker: shapes Arabic into presentation forms and orders a line right-to-left for a left-to-right renderer.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixerTool
    {
        public static bool showTashkeel = true;
        public static bool combineTashkeel = true;
        public static bool useHinduNumbers = false;

        // Letter -> isolated form; dual-joining letters have final/initial/medial at +1/+2/+3, right-joining ones only final at +1.
        static readonly Dictionary<char, (char iso, bool dual)> Forms = new Dictionary<char, (char, bool)>();
        static ArabicFixerTool()
        {
            void Add(char c, int iso, bool dual) => Forms[c] = ((char)iso, dual);
            Add('\u0621', 0xFE80, false); // hamza: right-joining table entry, but joins nothing (see JoinsRight)
            Add('\u0622', 0xFE81, false); Add('\u0623', 0xFE83, false); Add('\u0624', 0xFE85, false); Add('\u0625', 0xFE87, false);
            Add('\u0626', 0xFE89, true); Add('\u0627', 0xFE8D, false); Add('\u0628', 0xFE8F, true); Add('\u0629', 0xFE93, false);
            Add('\u062A', 0xFE95, true); Add('\u062B', 0xFE99, true); Add('\u062C', 0xFE9D, true); Add('\u062D', 0xFEA1, true);
            Add('\u062E', 0xFEA5, true); Add('\u062F', 0xFEA9, false); Add('\u0630', 0xFEAB, false); Add('\u0631', 0xFEAD, false);
            Add('\u0632', 0xFEAF, false); Add('\u0633', 0xFEB1, true); Add('\u0634', 0xFEB5, true); Add('\u0635', 0xFEB9, true);
            Add('\u0636', 0xFEBD, true); Add('\u0637', 0xFEC1, true); Add('\u0638', 0xFEC5, true); Add('\u0639', 0xFEC9, true);
            Add('\u063A', 0xFECD, true); Add('\u0641', 0xFED1, true); Add('\u0642', 0xFED5, true); Add('\u0643', 0xFED9, true);
            Add('\u0644', 0xFEDD, true); Add('\u0645', 0xFEE1, true); Add('\u0646', 0xFEE5, true); Add('\u0647', 0xFEE9, true);
            Add('\u0648', 0xFEED, false); Add('\u0649', 0xFEEF, false); Add('\u064A', 0xFEF1, true);
            Add('\u067E', 0xFB56, true); Add('\u0686', 0xFB7A, true); Add('\u0698', 0xFB8A, false); Add('\u06A9', 0xFB8E, true);
            Add('\u06AF', 0xFB92, true); Add('\u06CC', 0xFBFC, true);
        }

        const char Lam = '\u0644', Tatweel = '\u0640', Shadda = '\u0651';
        // Lam followed by alef madda / hamza above / hamza below / plain alef: isolated ligature (final at +1).
        static char LamAlef(char alef) => alef switch { '\u0622' => '\uFEF5', '\u0623' => '\uFEF7', '\u0625' => '\uFEF9', '\u0627' => '\uFEFB', _ => '\0' };

        static bool IsTashkeel(char c) => (c >= '\u064B' && c <= '\u0652') || c == '\u0670';
        static bool JoinsRight(char c) => c == Tatweel || (Forms.ContainsKey(c) && c != '\u0621');
        static bool JoinsLeft(char c) => c == Tatweel || (Forms.TryGetValue(c, out var f) && f.dual);

        // Shadda with another haraka -> one ligature mark.
        static char CombineWithShadda(char h) => h switch
        {
            '\u064C' => '\uFC5E', '\u064D' => '\uFC5F', '\u064E' => '\uFC60', '\u064F' => '\uFC61', '\u0650' => '\uFC62', '\u0670' => '\uFC63', _ => '\0'
        };

        public static string FixLine(string str)
        {
            if (string.IsNullOrEmpty(str)) return str;
            return Reorder(Shape(str));
        }

        // Each letter takes its isolated, initial, medial or final form from its neighbours (harakat are transparent).
        static List<string> Shape(string s)
        {
            var clusters = new List<string>();   // a base character followed by its marks
            var bases = new List<char>();
            var marks = new List<List<char>>();
            foreach (char c0 in s)
            {
                char c = useHinduNumbers && c0 >= '0' && c0 <= '9' ? (char)('\u0660' + (c0 - '0')) : c0;
                if (IsTashkeel(c) && bases.Count > 0) { if (showTashkeel) marks[marks.Count - 1].Add(c); continue; }
                if (IsTashkeel(c) && !showTashkeel) continue;
                bases.Add(c); marks.Add(new List<char>());
            }
            for (int i = 0; i < bases.Count; i++)
            {
                char c = bases[i];
                char prev = i > 0 ? bases[i - 1] : '\0';
                bool joinPrev = i > 0 && JoinsLeft(prev) && JoinsRight(c);
                var sb = new StringBuilder();
                char lig = c == Lam && i + 1 < bases.Count ? LamAlef(bases[i + 1]) : '\0';
                if (lig != '\0')
                {
                    sb.Append((char)(lig + (joinPrev ? 1 : 0)));
                    marks[i].AddRange(marks[i + 1]);
                    i++;
                }
                else if (Forms.TryGetValue(c, out var f) && c != '\u0621')
                {
                    char next = i + 1 < bases.Count ? bases[i + 1] : '\0';
                    bool joinNext = f.dual && JoinsRight(next);
                    int form = joinPrev && joinNext ? 3 : joinNext ? 2 : joinPrev ? 1 : 0;
                    sb.Append((char)(f.iso + form));
                }
                else sb.Append(c == '\u0621' ? '\uFE80' : c);
                AppendMarks(sb, marks[i]);
                clusters.Add(sb.ToString());
            }
            return clusters;
        }

        static void AppendMarks(StringBuilder sb, List<char> m)
        {
            if (combineTashkeel)
            {
                int s = m.IndexOf(Shadda);
                if (s >= 0)
                    for (int j = 0; j < m.Count; j++)
                    {
                        char lig = j != s ? CombineWithShadda(m[j]) : '\0';
                        if (lig == '\0') continue;
                        m[s] = lig; m.RemoveAt(j);
                        break;
                    }
            }
            foreach (char c in m) sb.Append(c);
        }

        enum Dir { L, R, EN, N }

        static Dir Classify(char c)
        {
            if ((c >= '0' && c <= '9') || (c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9')) return Dir.EN;
            if ((c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF')) return Dir.R;
            if (char.IsLetter(c)) return Dir.L;
            return Dir.N;
        }

        static bool IsNumberSeparator(char c) => c == '.' || c == ',' || c == ':' || c == '/' || c == '\u066B' || c == '\u066C';

        static string Mirror(string cluster)
        {
            const string pairs = "()[]{}<>\u00AB\u00BB";
            int k = cluster.Length == 1 ? pairs.IndexOf(cluster[0]) : -1;
            return k < 0 ? cluster : pairs[k ^ 1].ToString();
        }

        // A simplified Unicode bidi pass on a right-to-left line: runs of Latin text and numbers keep their own order,
        // everything else is laid out right to left.
        static string Reorder(List<string> clusters)
        {
            int n = clusters.Count;
            var d = new Dir[n];
            for (int i = 0; i < n; i++) d[i] = Classify(clusters[i][0]);
            // A single separator between two digits belongs to the number (1,000 / 12:30 / 3.5).
            for (int i = 1; i + 1 < n; i++)
                if (d[i] == Dir.N && clusters[i].Length == 1 && IsNumberSeparator(clusters[i][0]) && d[i - 1] == Dir.EN && d[i + 1] == Dir.EN) d[i] = Dir.EN;
            // Numbers after Latin text (nearest strong letter is L) count as Latin.
            Dir strong = Dir.R;
            for (int i = 0; i < n; i++)
            {
                if (d[i] == Dir.L || d[i] == Dir.R) strong = d[i];
                else if (d[i] == Dir.EN && strong == Dir.L) d[i] = Dir.L;
            }
            // Neutrals between two L take L; every other neutral takes the line's direction (R). Numbers count as R here.
            for (int i = 0; i < n; i++)
            {
                if (d[i] != Dir.N) continue;
                int j = i;
                while (j < n && d[j] == Dir.N) j++;
                Dir dir = i > 0 && j < n && d[i - 1] == Dir.L && d[j] == Dir.L ? Dir.L : Dir.R;
                for (int k = i; k < j; k++) d[k] = dir;
                i = j - 1;
            }
            // Levels: R = 1, L and numbers = 2. Reverse each level-2 run, then the whole line.
            var order = new List<string>(n);
            for (int i = 0; i < n; i++) order.Add(d[i] == Dir.R ? Mirror(clusters[i]) : clusters[i]);
            for (int i = 0; i < n; i++)
            {
                if (d[i] == Dir.R) continue;
                int j = i;
                while (j < n && d[j] != Dir.R) j++;
                order.Reverse(i, j - i);
                i = j - 1;
            }
            order.Reverse();
            return string.Concat(order);
        }
    }
}
