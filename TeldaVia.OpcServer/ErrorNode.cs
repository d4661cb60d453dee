/*
 * Holds one error record as five strings and mirrors each one into an OPC namespace element once
 * that element is attached. Every setter stores the value, pushes it through the matching reused
 * ValueQT with the current time if its element is set, and then raises UpdateEvent, so listeners
 * hear of every assignment whether linked or not. The elements and ValueQT objects are not
 * serialized. GetPath builds a request string from the chain of parent ConfigNodes.
 */
using System;
using Calrito.OPCToolbox.Server;
using System.Xml.Serialization;


namespace TeldaVia.OpcServer
{
  [Serializable()]
  public class ErrorNode : GenericNode, IUpdateNotification
  {
    #region Felder

    private string system_nr;      
    private string node_id;
    private string date;       
    private string time;    
    private string text;       

    [NonSerialized]
    private NamespaceElement opcsystemnr;     
    [NonSerialized]
    private NamespaceElement opcdate;   
    [NonSerialized]
    private NamespaceElement opctime;     
    [NonSerialized]
    private NamespaceElement opctext;    
    [NonSerialized]
    private NamespaceElement opcnodeid;

    [NonSerialized]
    private ValueQT vSystemNr;
    [NonSerialized]
    private ValueQT vDate;
    [NonSerialized]
    private ValueQT vTime;
    [NonSerialized]
    private ValueQT vText;
    [NonSerialized]
    private ValueQT vNodeID;

    private ConfigNode parent;
    public event EventHandler<EventArgs> UpdateEvent;

    #endregion

    #region Konstruktoren

    /// <summary>
    /// Quality is set to GOOD here and never changed, so every value pushed to OPC carries good
    /// quality; the setters rewrite only Data and TimeStamp.
    /// </summary>
    public ErrorNode()
    {
      vSystemNr = new ValueQT();
      vDate = new ValueQT();
      vText = new ValueQT();
      vTime = new ValueQT();
      vNodeID = new ValueQT();

      vSystemNr.Quality = EnumQuality.GOOD;
      vDate.Quality = EnumQuality.GOOD;
      vText.Quality = EnumQuality.GOOD;
      vTime.Quality = EnumQuality.GOOD;
      vNodeID.Quality = EnumQuality.GOOD;
    }

    #endregion

    #region Attribut-Eigenschaften

    [XmlIgnore]
    public override ConfigNode Parent
    {
      get { return parent; }
      set { parent = value; }
    }

    public string SystemNR
    {
      get
      {
        return system_nr;
      }
      set
      {
        system_nr = value;
        // Before an element is attached the value is only stored; assigning the element later does
        // not push it, so the value reaches OPC only on the next assignment.
        if (opcsystemnr != null)
        {
          vSystemNr.Data = system_nr;
          // The timestamp is local time at assignment; the Date and Time strings are not used for
          // it.
          vSystemNr.TimeStamp = DateTime.Now;
          opcsystemnr.ValueChanged(vSystemNr);
        }
        RaiseUpdateEvent();
      }
    }

    public string NodeId
    {
      get
      {
        return node_id;
      }
      set
      {
        node_id = value;
        if (opcnodeid != null)
        {
          vNodeID.Data = node_id;
          vNodeID.TimeStamp = DateTime.Now;
          opcnodeid.ValueChanged(vNodeID);
        }
        RaiseUpdateEvent();
      }
    }

    public string Date
    {
      get
      {
        return date;
      }
      set
      {
        date = value;
        if (opcdate != null)
        {
          vDate.Data = date;
          vDate.TimeStamp = DateTime.Now;
          opcdate.ValueChanged(vDate);
        }
        RaiseUpdateEvent();
      }
    }

    public string Time
    {
      get
      {
        return time;
      }
      set
      {
        time = value;
        if (opctime != null)
        {
          vTime.Data = time;
          vTime.TimeStamp = DateTime.Now;
          opctime.ValueChanged(vTime);
        }
        RaiseUpdateEvent();
      }
    }

    public string Text
    {
      get
      {
        return text;
      }
      set
      {
        text = value;
        if (opctext != null)
        {
          vText.Data = text;
          vText.TimeStamp = DateTime.Now;
          opctext.ValueChanged(vText);
        }
        RaiseUpdateEvent();
      }
    }

    /// <summary>
    /// Excluded from XML, and through NonSerialized on the field also from binary serialization, so
    /// after loading these links are null until assigned again here.
    /// </summary>
    [XmlIgnore]
    public NamespaceElement Opcsystemnr
    {
      get
      {
        return opcsystemnr;
      }
      set
      {
        opcsystemnr = value;
      }
    }

    [XmlIgnore]
    public NamespaceElement Opcdate
    {
      get
      {
        return opcdate;
      }
      set
      {
        opcdate = value;
      }
    }

    [XmlIgnore]
    public NamespaceElement Opctime
    {
      get
      {
        return opctime;
      }
      set
      {
        opctime = value;
      }
    }

    [XmlIgnore]
    public NamespaceElement Opctext
    {
      get
      {
        return opctext;
      }
      set
      {
        opctext = value;
      }
    }

    [XmlIgnore]
    public NamespaceElement Opcnodeid
    {
      get
      {
        return opcnodeid;
      }
      set
      {
        opcnodeid = value;
      }
    }

    public override string GetPath
    {
      get
      {
        // Walks from the direct parent up to the root, prepending each level so the root ends up
        // first. Example: parent tag "b", nr 2, name "y" under root tag "a", nr 1, name "x" gives
        // <get><a><nr>1</nr><name>x</name></a><b><nr>2</nr><name>y</name></b></get>; with no
        // parent the result is <get></get>.
        string path = "";
        ConfigNode node;
        for (node = this.Parent; node != null; node = node.Parent)
        {
          path = "<" + node.Tag + ">" +
            "<nr>" + node.NR + "</nr>" +
            "<name>" + node.Name + "</name>" +
            "</" + node.Tag + ">" + path;
        }

        path = "<get>" + path + "</get>";

        return path;
      }
    }

    #endregion

    #region Veröffentlichte Methoden

    public void RaiseUpdateEvent()
    {
      // Copying the delegate to a local keeps the null check and the call on the same value if a
      // handler is removed in between; handlers receive null instead of EventArgs.Empty.
      EventHandler<EventArgs> handler = UpdateEvent;
      if (handler != null)
      {
        handler(this, null);
      }
    }

    #endregion
  }
}
