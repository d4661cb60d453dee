/*
 * Holds one configured leaf value: the raw value is kept as a string in istwert, and a typed value
 * is derived from it using the declared type string and the number of decimal places. When OPC
 * namespace elements are attached, the value and its metadata (unit, attribute, range bounds,
 * decimal count) are pushed to them. SetValue is the entry point for new readings: it stores raw
 * text directly or converts a scaled number through SetFormattedValue, updates timestamp and
 * quality, publishes, and raises UpdateEvent. GetPath and SetPath build and cache nested tag
 * strings by walking the parent chain. The Type and Dezimal setters re-parse the current raw
 * string, so the typed value follows changes to either.
 */
using System;
using Calrito.OPCToolbox.Server;
using System.Threading;
using System.Globalization;
using Calrito.OPCToolbox;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Leaf-Knoten
    /// </summary>
    [Serializable]
    public class ValueNode : GenericNode, IUpdateNotification
    {
        #region Attributes
        /// <summary>
        /// Index-nr (zweite Element in der rechten Seite eines OPC-Pfads)
        /// </summary>
        int index;
        /// <summary>
        /// Variablenname
        /// </summary>
        string name;
        /// <summary>
        /// Datentyp
        /// </summary>
        string type;
        /// <summary>
        /// Datentyp auf Standardeinstellung gesetzt
        /// </summary>
        Type internalType;
        /// <summary>
        /// Datenwert
        /// </summary>
        object value = null;
        /// <summary>
        /// Range bounds; their setters and SetValue publish them to opcRangeMin and opcRangeMax.
        /// </summary>
        long range_min = 0;
        long range_max = 0;
        /// <summary>
        /// Number of decimal places: the raw value is the scaled value times 10^dezimal, and a
        /// value above 0 also makes numeric types map to double unless FloatAsInteger is set.
        /// </summary>
        int dezimal = 0;
        string messeinheit;
        string attribute;
        string cyclic;
        int update_rate;
        /// <summary>
        /// Ist-Wert vom veränderbaren
        /// </summary>
        string istwert;
        /// <summary>
        /// Fester Pfad vom Wert
        /// </summary>
        string getPath;
        /// <summary>
        /// Fester Pfad zum schreiben auf den Node
        /// </summary>
        string setPath;
        /// <summary>
        /// Zeitpunkt der letzten Änderung
        /// </summary>
        DateTime lastUpdate;
        /// <summary>
        /// Anforderung von einer OPC-Schnittstelle
        /// </summary>
        [NonSerialized]
        Request request;
        [NonSerialized]
        AutoResetEvent requestComplete;
        /// <summary>
        /// Eltern-Knoten
        /// </summary>
        ConfigNode parent = null;
        /// <summary>
        /// Reused ValueQT holders that are filled and published by the setters; vValue's Quality
        /// also serves as the last published quality that SetValue compares against.
        /// </summary>
        [NonSerialized]
        ValueQT vRangeMin;
        [NonSerialized]
        ValueQT vRangeMax;
        [NonSerialized]
        ValueQT vMesseinheit;
        [NonSerialized]
        ValueQT vAttribute;
        [NonSerialized]
        ValueQT vValue;
        [NonSerialized]
        ValueQT vNachkommastellen;
        /// <summary>
        /// Stays null until assigned from outside; each publishing setter checks its element for
        /// null and does nothing while it is unset.
        /// </summary>
        [NonSerialized]
        private NamespaceElement opcelement;
        [NonSerialized]
        private NamespaceElement opcRangeMin;
        [NonSerialized]
        private NamespaceElement opcRangeMax;
        [NonSerialized]
        private NamespaceElement opcMesseinheit;
        [NonSerialized]
        private NamespaceElement opcAttribute;
        [NonSerialized]
        private NamespaceElement opcNachkommastellen;

        byte quality = EnumQuality.GOOD;

        #endregion

        #region member-function
        /// <summary>
        /// Creates all six ValueQT holders with GOOD quality, so the publishing setters and
        /// SetValue can fill them without null checks.
        /// </summary>
        public ValueNode()
        {
            vAttribute = new ValueQT();
            vRangeMax = new ValueQT();
            vRangeMin = new ValueQT();
            vValue = new ValueQT();
            vMesseinheit = new ValueQT();
            vNachkommastellen = new ValueQT();

            vMesseinheit.Quality = EnumQuality.GOOD;
            vAttribute.Quality = EnumQuality.GOOD;
            vRangeMin.Quality = EnumQuality.GOOD;
            vRangeMax.Quality = EnumQuality.GOOD;
            vValue.Quality = EnumQuality.GOOD;
            vNachkommastellen.Quality = EnumQuality.GOOD;

        }
        #endregion

        #region set/get-Functions
        /// <summary>
        /// The ValueQT that SetValue fills with Value, LastUpdate and quality before it passes it
        /// to opcelement.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ValueQT VValue
        {
            get { return vValue; }

            set { vValue = value; }
        }

        //Get-Set-Functions

        [System.Xml.Serialization.XmlIgnore]
        public NamespaceElement OpcMesseinheit
        {
            get { return opcMesseinheit; }
            set { opcMesseinheit = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public NamespaceElement OpcRangeMax
        {
            get { return opcRangeMax; }
            set { opcRangeMax = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public NamespaceElement OpcAttribute
        {
            get { return opcAttribute; }
            set { opcAttribute = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public NamespaceElement OpcNachkommastellen
        {
            get { return opcNachkommastellen; }
            set { opcNachkommastellen = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public AutoResetEvent RequestComplete
        {
            get { return requestComplete; }
            set { requestComplete = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public NamespaceElement OpcRangeMin
        {
            get { return opcRangeMin; }
            set { opcRangeMin = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Request Request
        {
            get { return request; }
            set { request = value; }
        }

        /// <summary>
        /// Zeitpunkt der letzten Änderung
        /// </summary>
        public DateTime LastUpdate
        {
            get { return lastUpdate; }
            set { lastUpdate = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public NamespaceElement Opcelement
        {
            get { return opcelement; }
            set { opcelement = value; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public override ConfigNode Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        /// <summary>
        /// Index-nr (zweite Element in der rechten Seite eines OPC-Pfads)
        /// </summary>
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
            }
        }
        /// <summary>
        /// Variablenname
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// Datentyp
        /// </summary>
        public string Type
        {
            get { return type; }
            // Keeps the raw string, remaps internalType, then assigns Istwert again so that value
            // is re-parsed under the new type. Example: "short" with dezimal 2 and FloatAsInteger
            // false gives double, so a raw "350" becomes 3.5. Any type string not in the switch
            // falls back to string.
            set 
            {
                string it = istwert;
                type = value;
                switch (type)
                {
                    case "short":
                        // The signed types "short" and "long" map to int, and the unsigned types
                        // "uchar" and "ulong" map to uint, unless decimals are present and floats
                        // are allowed.
                        if (dezimal > 0 && !MySettings.Default.FloatAsInteger)
                            internalType = typeof(double);
                        else
                            internalType = typeof(int);
                        break;
                    case "long":
                        if (dezimal > 0 && !MySettings.Default.FloatAsInteger)
                            internalType = typeof(double);
                        else
                            internalType = typeof(int);
                        break;
                    case "string":
                        internalType = typeof(string);
                        break;
                    case "uchar":
                        if (dezimal > 0 && !MySettings.Default.FloatAsInteger)
                            internalType = typeof(double);
                        else
                            internalType = typeof(uint);
                        break;
                    case "ulong":
                        if (dezimal > 0 && !MySettings.Default.FloatAsInteger)
                            internalType = typeof(double);
                        else
                            internalType = typeof(uint);
                        break;
                    default:
                        internalType = typeof(string);
                        break;
                }
                Istwert = it;
            }
        }
        public long RangeMin
        {
            get { return range_min; }
            set
            {
                range_min = value;
                // Publishes only after an OPC element has been attached; before that, only the
                // field changes.
                if (opcRangeMin != null)
                {
                    vRangeMin.Data = range_min;
                    vRangeMin.TimeStamp = DateTime.Now;
                    OpcRangeMin.ValueChanged(vRangeMin);
                }
            }
        }
        public long RangeMax
        {
            get { return range_max; }
            set
            {
                range_max = value;
                if (OpcRangeMax != null)
                {
                    vRangeMax.Data = range_max;
                    vRangeMax.TimeStamp = DateTime.Now;
                    OpcRangeMax.ValueChanged(vRangeMax);
                }
            }
        }
        public int Dezimal
        {
            get { return dezimal; }
            set
            {
                // The order matters: dezimal is set first so that the re-parse divides by the new
                // scale, and Type then recomputes internalType, which can switch between integer
                // and double and re-parses again.
                string rt = Istwert;
                dezimal = value;
                Istwert = rt;  // neuer Wert with neuer Dezimalstellenzahl
                Type = type;     // Umstellung auf ggf. Integer/Float
                if (OpcNachkommastellen != null)
                {
                    vNachkommastellen.Data = dezimal;
                    vNachkommastellen.TimeStamp = DateTime.Now;
                    OpcNachkommastellen.ValueChanged(vNachkommastellen);
                }
            }
        }
        public string Messeinheit
        {
            get { return messeinheit; }
            set
            {
                messeinheit = value;
                if (OpcMesseinheit != null)
                {
                    vMesseinheit.Data = messeinheit;
                    vMesseinheit.TimeStamp = DateTime.Now;
                    OpcMesseinheit.ValueChanged(vMesseinheit);
                }
            }
        }

        public string Attribute
        {
            get { return attribute; }
            set
            {
                attribute = value;
                if (OpcAttribute != null)
                {
                    vAttribute.Data = attribute;
                    vAttribute.TimeStamp = DateTime.Now;
                    OpcAttribute.ValueChanged(vAttribute);
                }
            }
        }
        public string Cyclic
        {
            get { return cyclic; }
            set
            {
                cyclic = value;
            }
        }
        public int UpdateRate
        {
            get { return update_rate; }
            set
            {
                update_rate = value;
            }
        }
       
        /// <summary>
        /// Every raw assignment goes through this setter. It clears the cached setPath because that
        /// string embeds the raw value, and it sets LastUpdate only on the first assignment. The
        /// typed value depends on internalType, which stays null until Type has been set.
        /// </summary>
        public string Istwert
        {
            get { return istwert; }
            set
            {
                setPath = null;
                istwert = value;
                if (LastUpdate.Ticks == 0)
                    LastUpdate = DateTime.Now;
                if (GetValueType == typeof(string))
                {
                    this.value = value;
                    return;
                }
                // With FloatAsInteger the raw number is kept unscaled as uint or int, and text
                // that cannot be parsed yields 0.
                if (MySettings.Default.FloatAsInteger)
                {
                    if (internalType == typeof(uint))
                    {
                        uint upd = 0;
                        uint.TryParse(istwert, out upd);
                        this.value = upd;
                        return;
                    }
                    int pd = 0;
                    int.TryParse(istwert, out pd);
                    this.value = pd;
                }
                else
                {
                    // This branch produces a double for every non-string type, including int or
                    // uint when dezimal is 0, where the scale is 1. A raw "350" with dezimal 2
                    // gives 3.5, and text that cannot be parsed gives 0. TryParse uses the current
                    // culture.
                    double ipd = 0;
                    double.TryParse(istwert, out ipd);
                    double scale = Math.Pow(10, dezimal);
                    ipd /= scale;
                    this.value = ipd;
                }
            }
        }
        /// <summary>
        /// Replacement for GetValueType()
        /// </summary>
        public Type GetValueType
        {
            get
            {
                return internalType;
            }
        }
        /// <summary>
        /// Aktueller Wert im richtigen formatierten Datentyp
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public object Value
        {
            // Assigning Value treats the input as a scaled number, not raw text, and keeps the
            // current quality.
            get { return value; }
            set
            {
                SetValue(value, quality);
            }
        }
        /// <summary>
        /// Aktuelle Güte
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte Quality
        {
            get { return quality; }
            set
            {
                quality = value;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public override string GetPath
        {
            get
            {
                if (string.IsNullOrEmpty(getPath))
                {
                    getPath = "<index>" + Index + "</index>";
                    ConfigNode p = Parent;

                    while (p != null)
                    {
                        // Each ancestor is wrapped around the string built so far, so the topmost
                        // ancestor ends up outermost.
                        getPath = "<" + p.Tag + "><nr>" + p.NR + "</nr><name>" + p.Name + "</name></" + p.Tag + ">" + getPath;
                        p = p.Parent;
                    }
                    getPath = "<get>" + getPath + "</get>";
                }
                return getPath;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string SetPath
        {
            get
            {
                // Same construction as GetPath, but the <wert> element carries the current raw
                // value; a new Istwert clears the cache, and the next read rebuilds it.
                if (string.IsNullOrEmpty(setPath))
                {
                    setPath = "<index>" + Index +
                                "</index><wert>" + Istwert + "</wert>";
                    ConfigNode p = Parent;

                    while (p != null)
                    {
                        setPath = "<" + p.Tag + "><nr>" + p.NR + "</nr><name>" + p.Name + "</name></" + p.Tag + ">" + setPath;
                        p = p.Parent;
                    }
                    setPath = "<set>" + setPath + "</set>";
                }
                return setPath;
            }
        }

        /// <summary>
        /// Setze Wert als interne Wert.
        /// Dieser Wert wird in internalType umgekehrtiert.
        /// Der Wert wird repräsentiert mit der aktuellen Anzahl von Dezimalstelle!!!
        ///    (wird als raw-Wert behandelt)
        /// </summary>
        /// <param name="newValue">neuer Wert</param>
        public void SetValue(object newValue, byte quality)
        {
            SetValue(newValue, quality, false);
        }

        /// <param name="newValue"></param>
        /// <param name="quality"></param>
        /// <param name="internalFormat">neuer Wert ist moeglichst im internen Format in also Rohdaten/0 Stellen</param>
        public void SetValue(object newValue, byte quality, bool internalFormat)
        {
            bool valueHasChanged = false;

            if (internalFormat)
            {
                if (newValue != null)
                {
                    if (istwert != newValue.ToString()) valueHasChanged = true;
                    Istwert = newValue.ToString();
                }
            }
            else
            {
                string old = istwert;
                if (!SetFormattedValue(newValue))
                {
                    valueHasChanged = true;    // mindestens ein Zeitstempel ändert sich daher muss den Wert weitergesetzt werden!
                    quality = EnumQuality.BAD;
                }
                if (old != istwert) valueHasChanged = true;
            }

            // The timestamp moves forward on a changed value, on the first update, or when the
            // quality differs from the last published one. vValue.Quality is only updated below
            // when opcelement is set; without it the comparison is against the constructor's GOOD.
            if (valueHasChanged || LastUpdate.Ticks == 0 || vValue.Quality != quality)
                LastUpdate = DateTime.Now;

            Quality = quality;

            // The five metadata elements are used without null checks, so all of them must be
            // attached whenever opcelement is. Each is republished with the value's quality.
            if (opcelement != null)
            {
                vValue.Data = Value;
                vValue.TimeStamp = LastUpdate;
                vValue.Quality = quality;

                opcelement.ValueChanged(vValue);

                opcAttribute.ValueChanged(new ValueQT(Attribute, quality));
                opcMesseinheit.ValueChanged(new ValueQT(Messeinheit, quality));
                opcRangeMax.ValueChanged(new ValueQT(RangeMax, quality));
                opcRangeMin.ValueChanged(new ValueQT(RangeMin, quality)); // evtl nicht geladen
                opcNachkommastellen.ValueChanged(new ValueQT(Dezimal, quality));
            }

            // Raised on every call, whether or not the value changed.
            RaiseUpdateEvent();
        }

        /// <summary>
        /// Setze Wert als die Norm wert! z.B. 3,5°C bei 2 dezimalstellen
        /// </summary>
        /// <param name="newValue">formatierter neuer Wert</param>
        public bool SetFormattedValue(object newValue)
        {
            // For the string type the cast needs newValue to be a string or null; a null value
            // stores null as the raw value.
            if (GetValueType == typeof(string))
                Istwert = ((string)newValue);
            else
            {
                // Converts a scaled value to raw. At Dezimal 2, 3.5 becomes 350, stored as the
                // string "350"; the raw value is rounded to a whole number. A string input is
                // parsed with the current culture's decimal separator.
                double fnv = 0;
                double scale = Math.Pow(10, dezimal);
                try
                {
                    fnv = Convert.ToDouble(newValue, System.Globalization.CultureInfo.CurrentCulture);
                    Istwert = Math.Round(fnv * scale).ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (System.OverflowException OFex)
                {
                    // Logs the exception, the node's path, the parsed number and the scale, then
                    // returns false so that SetValue marks the reading BAD.
                    MyTrace.WriteLine("Overflow in SetFormattedValue, " + OFex.ToString() + ", " + OFex.Message + ", " + GetPath + ", " + fnv.ToString(System.Globalization.CultureInfo.CurrentCulture) + ", " + scale.ToString(System.Globalization.CultureInfo.CurrentCulture));
                    return false;
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException)
                {
                    // A value that is no number leaves the raw value unchanged.
                    return false;
                }
            }
            // Reached for the string type and after a successful numeric conversion.
            return true;
        }


        #endregion

        #region IUpdateNotification Member
        /// <summary>
        /// Backing delegate for UpdateEvent, read by RaiseUpdateEvent.
        /// </summary>
        event EventHandler<System.EventArgs> updateEvent;
        public event EventHandler<System.EventArgs> UpdateEvent
        {
            add { updateEvent += value; }
            remove { updateEvent -= value; }
        }
        /// <summary>
        /// Handlers receive this node as sender and null instead of an EventArgs instance.
        /// </summary>
        public void RaiseUpdateEvent()
        {
            if (updateEvent != null)
                updateEvent(this, null);
        }
        #endregion
    }
}
