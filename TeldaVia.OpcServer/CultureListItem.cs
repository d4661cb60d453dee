/*
 * Wraps a culture so that a list displays its native-language name.
 */
using System.Globalization;

namespace TeldaVia.OpcServer
{
    public class CultureListItem
    {
        CultureInfo ci;

        public CultureListItem(string culture)
        {
            // Throws for an unknown culture name.
            ci = new CultureInfo(culture);
        }

        public CultureInfo CI
        {
            get { return ci; }
            set { ci = value; }
        }

        public override string ToString()
        {
            return this.ci.NativeName;
        }
    }

}
