/*
 * Bundles a value with an OPC quality byte and a time stamp, and converts that time stamp to and
 * from the FILETIME structure that the toolkit uses.
 */
using System;
using System.Runtime.InteropServices;

namespace Calrito.OPCToolbox.Server
{
    /// <summary>
    /// A value with its quality and time stamp.
    /// </summary>
    public class ValueQT
    {
        private object m_data;
        private byte m_quality;
        /// <summary>
        /// Every instance starts stamped with the local time at which it was created, including one
        /// built by the parameterless constructor.
        /// </summary>
        private DateTime m_timeStamp = DateTime.Now;

        /// <summary>
        /// Leaves Data null and Quality 0, which equals EnumQuality.BAD.
        /// </summary>
        public ValueQT()
        {
        }

        public ValueQT(object data) : this(data, EnumQuality.GOOD)
        {
        }

        public ValueQT(object data, byte quality)
        {
            m_data = data;
            m_quality = quality;
        }

        public object Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        public byte Quality
        {
            get { return m_quality; }
            set { m_quality = value; }
        }

        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
            set { m_timeStamp = value; }
        }

        /// <summary>
        /// The time stamp as the toolkit's FILETIME (UTC).
        /// </summary>
        public FILETIME Filetime
        {
            get
            {
                // ToFileTime turns the local time into UTC, counted in 100 ns ticks since 1601,
                // and the lines below split that count into two 32-bit halves; the int cast on the
                // low half may give a negative number but keeps its bits.
                long fileTime = m_timeStamp.ToFileTime();
                FILETIME filetime = new FILETIME();
                filetime.dwLowDateTime = (int)(fileTime & 0xFFFFFFFF);
                filetime.dwHighDateTime = (int)(fileTime >> 32);
                return filetime;
            }
            set
            {
                // The low half is cast to uint before the OR, because a negative int would
                // sign-extend and fill the high half with ones; FromFileTime returns local time
                // again.
                m_timeStamp = DateTime.FromFileTime(((long)value.dwHighDateTime << 32) | (uint)value.dwLowDateTime);
            }
        }
    }
}
