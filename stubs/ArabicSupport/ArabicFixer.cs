// Stand-in for the ArabicSupport text fixer: joins Arabic letters into their presentation forms and puts the text
// in visual (left-to-right drawing) order, as labels that draw characters one by one need.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Letter, its first presentation form, and how many forms follow in Unicode order: 4 = isolated, final,
        // initial, medial (joins both sides); 2 = isolated, final (joins on the right only); 1 = joins neither side.
        static readonly int[] Table =
        {
            0x0621, 0xFE80, 1, 0x0622, 0xFE81, 2, 0x0623, 0xFE83, 2, 0x0624, 0xFE85, 2, 0x0625, 0xFE87, 2,
            0x0626, 0xFE89, 4, 0x0627, 0xFE8D, 2, 0x0628, 0xFE8F, 4, 0x0629, 0xFE93, 2, 0x062A, 0xFE95, 4,
            0x062B, 0xFE99, 4, 0x062C, 0xFE9D, 4, 0x062D, 0xFEA1, 4, 0x062E, 0xFEA5, 4, 0x062F, 0xFEA9, 2,
            0x0630, 0xFEAB, 2, 0x0631, 0xFEAD, 2, 0x0632, 0xFEAF, 2, 0x0633, 0xFEB1, 4, 0x0634, 0xFEB5, 4,
            0x0635, 0xFEB9, 4, 0x0636, 0xFEBD, 4, 0x0637, 0xFEC1, 4, 0x0638, 0xFEC5, 4, 0x0639, 0xFEC9, 4,
            0x063A, 0xFECD, 4, 0x0641, 0xFED1, 4, 0x0642, 0xFED5, 4, 0x0643, 0xFED9, 4, 0x0644, 0xFEDD, 4,
            0x0645, 0xFEE1, 4, 0x0646, 0xFEE5, 4, 0x0647, 0xFEE9, 4, 0x0648, 0xFEED, 2, 0x0649, 0xFEEF, 2,
            0x064A, 0xFEF1, 4,
            // Persian and Pashto letters, from Presentation Forms-A: peh, tcheh, jeh, keheh, gaf, farsi yeh, e.
            0x067E, 0xFB56, 4, 0x0686, 0xFB7A, 4, 0x0698, 0xFB8A, 2, 0x06A9, 0xFB8E, 4, 0x06AF, 0xFB92, 4,
            0x06CC, 0xFBFC, 4, 0x06D0, 0xFBE4, 4,
        };

        // Lam followed by one of these alefs becomes one ligature (isolated form; the final form follows it).
        static readonly Dictionary<char, char> LamAlef = new Dictionary<char, char>
        {
            { '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' },
        };

        static readonly Dictionary<char, int> Index = new Dictionary<char, int>();
        static readonly Dictionary<char, char> Letter = new Dictionary<char, char>();

        static ArabicFixer()
        {
            for (int i = 0; i < Table.Length; i += 3)
            {
                Index[(char)Table[i]] = i;
                for (int f = 0; f < Table[i + 2]; f++) Letter[(char)(Table[i + 1] + f)] = (char)Table[i];
            }
        }

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str)) return str;
            return string.Join("\n", str.Split('\n').Select(line => FixLine(line, showTashkeel, useHinduNumbers)));
        }

        static string FixLine(string line, bool showTashkeel, bool useHinduNumbers)
        {
            // Logical text, with forms already shaped by the caller put back to their letters.
            var chars = new List<char>();
            foreach (char c0 in line)
            {
                char c = Letter.TryGetValue(c0, out char l) ? l : c0;
                if (!showTashkeel && IsMark(c)) continue;
                if (useHinduNumbers && c >= '0' && c <= '9') c = (char)(c - '0' + 0x0660);
                chars.Add(c);
            }
            if (!chars.Any(IsRtl)) return new string(chars.ToArray());

            // Glyphs in logical order, each with the marks that follow it.
            var glyphs = new List<string>();
            int skip = -1;
            for (int i = 0; i < chars.Count; i++)
            {
                char c = chars[i];
                if (i == skip) continue;
                if (IsMark(c) && glyphs.Count > 0) { glyphs[glyphs.Count - 1] += c; continue; }
                if (!Index.TryGetValue(c, out int t)) { glyphs.Add(c.ToString()); continue; }
                int prev = Neighbour(chars, i, -1), next = Neighbour(chars, i, 1);
                int first = Table[t + 1], count = Table[t + 2];
                if (c == '\u0644' && next >= 0 && LamAlef.TryGetValue(chars[next], out char lig))
                {
                    first = lig;
                    count = 2;
                    skip = next;
                }
                bool joinPrev = count >= 2 && prev >= 0 && Forms(chars[prev]) == 4;
                bool joinNext = count == 4 && next >= 0 && Forms(chars[next]) >= 2;
                int form = joinPrev ? (joinNext ? 3 : 1) : (joinNext ? 2 : 0);
                glyphs.Add(((char)(first + form)).ToString());
            }

            // Direction of each glyph: R (Arabic), L (Latin letters and digits, kept left to right), or a neutral
            // that goes with L only between two L runs.
            var dir = glyphs.Select(g => IsRtl(g[0]) ? 'R' : char.IsLetterOrDigit(g[0]) ? 'L' : 'N').ToArray();
            for (int i = 0; i < dir.Length; i++)
            {
                if (dir[i] != 'N') continue;
                int a = i - 1, b = i + 1;
                while (a >= 0 && dir[a] == 'N') a--;
                while (b < dir.Length && dir[b] == 'N') b++;
                for (int k = i; k < b; k++) dir[k] = a >= 0 && b < dir.Length && dir[a] == 'L' && dir[b] == 'L' ? 'L' : 'R';
                i = b - 1;
            }

            // Visual order: the line reversed, each L run kept in its own order, brackets mirrored.
            var sb = new StringBuilder();
            for (int i = glyphs.Count - 1; i >= 0;)
            {
                if (dir[i] != 'L') { sb.Append(Mirror(glyphs[i])); i--; continue; }
                int j = i;
                while (j > 0 && dir[j - 1] == 'L') j--;
                for (int k = j; k <= i; k++) sb.Append(glyphs[k]);
                i = j - 1;
            }
            return sb.ToString();
        }

        static int Forms(char c) => Index.TryGetValue(c, out int t) ? Table[t + 2] : 0;

        static int Neighbour(List<char> chars, int i, int step)
        {
            for (i += step; i >= 0 && i < chars.Count; i += step)
                if (!IsMark(chars[i])) return i;
            return -1;
        }

        static bool IsMark(char c) => CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark;

        static bool IsRtl(char c) => !char.IsDigit(c) && (c >= '\u0600' && c <= '\u06FF' || c >= '\u0750' && c <= '\u077F' ||
            c >= '\uFB50' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFF');

        static string Mirror(string g)
        {
            int m = "()[]{}<>".IndexOf(g[0]);
            return m < 0 ? g : ")(][}{><"[m] + g.Substring(1);
        }
    }
}
