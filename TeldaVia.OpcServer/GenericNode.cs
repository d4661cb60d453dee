/*
 * Abstract base that gives each node a parent ConfigNode, a path string and a ReadWrite flag
 * defaulting to Read; of these, only the flag is written to XML.
 */
using System.Xml.Serialization;

namespace TeldaVia.OpcServer
{
  public abstract class GenericNode
  {

    public enum ReadWriteFlag
    {
      Read,       
      Write,      
    }

    private ReadWriteFlag readWrite;

    [XmlIgnore]
    public abstract ConfigNode Parent { get; set; }
    
    [XmlIgnore]
    public abstract string GetPath { get; }
    
    public ReadWriteFlag ReadWrite
    {
      get { return readWrite; }
      set { readWrite = value; }
    }
  }
}
