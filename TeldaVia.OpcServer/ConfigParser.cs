/*
 * Turns a tag-delimited configuration string into a TreeLink tree using plain string searches
 * instead of an XML parser. ParseConfig hands the text to RecurseMatch. GetMatches splits the text
 * into consecutive tag sections, and RecurseMatch adds one child per tag and then recurses into
 * that tag's content. When the content holds no tags, the raw text becomes a leaf child instead.
 * The class only has static members.
 */
using System;
using System.Collections.Generic;

namespace TeldaVia.OpcServer
{
    internal sealed class ConfigParser
    {
        private ConfigParser()
        { }

        public static void ParseConfig(string configuration, TreeLink tree)
        {
            // A null tree or a null or empty configuration leaves the tree unchanged.
            if (tree != null && string.IsNullOrEmpty(configuration) == false)
            {
                RecurseMatch(configuration, tree);
            }
        }

        public static MyMatch[] GetMatches(string data)
        {
            int offset = 0;
            List<MyMatch> arr = new List<MyMatch>();
            // GetMatch moves offset past each section, so the loop walks the string left to right
            // and stops at the first failure; tags after an unclosed tag are never reached.
            MyMatch m = ConfigParser.GetMatch(data, ref offset);
            while (m.success)
            {
                arr.Add(m);
                m = ConfigParser.GetMatch(data, ref offset);
            }
            return arr.ToArray();
        }

        public static MyMatch GetMatch(string data, ref int offset)
        {
            int opentag = data.IndexOf('<', offset);
            int closetag = data.IndexOf('>', offset);
            // If a '>' comes before the next '<' after offset, this test fails and scanning ends.
            if (opentag >= 0 && closetag > opentag)
            {
                string tag = data.Substring(opentag + 1, closetag - opentag - 1);
                // Strips any extra angle brackets, so "<<a>" yields the tag "a".
                tag = tag.Trim("<>".ToCharArray());
                // find closing element
                int end1 = data.IndexOf("</" + tag + ">", offset);
                if (end1 > 0)
                {
                    // For "<a>x</a><b>y</b>", "</a>" is found at 4, offset becomes 4+1+3=8, and
                    // the data is "x"; the next call then finds b.
                    offset = end1 + tag.Length + 3;
                    return new MyMatch(tag, data.Substring(closetag + 1, end1 - closetag - 1), true);
                }
                // find closing element without /, after the opening tag
                int end2 = data.IndexOf("<" + tag + ">", closetag + 1);
                if (end2 > 0)
                {
                    offset = end2 + tag.Length + 2;
                    return new MyMatch(tag, data.Substring(closetag + 1, end2 - closetag - 1), true);
                }
                // no closing tag
                offset = closetag + 1;
                return new MyMatch(String.Empty, String.Empty, false);
            }
            else
                return new MyMatch(String.Empty, String.Empty, false);
        }

        private static bool RecurseMatch(string configdata, TreeLink node)
        {
            MyMatch[] matches = ConfigParser.GetMatches(configdata);
            if (matches.Length > 0)
            {
                foreach (MyMatch m in matches)
                {
                    if (m.success)
                    {
                        TreeLink childnode = node.AddChild(m.tag);
                        string newconfigdata = m.data;
                        // For "<a><b>1</b></a>", a gets child b, and b gets the leaf "1";
                        // "<a></a>" gives a an empty-string leaf.
                        bool success = RecurseMatch(newconfigdata, childnode);
                        if (success == false)
                        {
                            childnode.AddChild(newconfigdata);
                        }
                    }
                }
                matches = null;
                return true;
            }
            else
                return false;
        }

        public class MyMatch
        {
            public readonly string tag;
            public readonly string data;
            public readonly bool success;

            public MyMatch(string tag, string data, bool success)
            {
                this.tag = tag;
                this.data = data;
                this.success = success;
            }
        }
    }
}
