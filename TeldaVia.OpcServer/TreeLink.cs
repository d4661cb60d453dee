using System;
using System.Collections.Generic;

namespace TeldaVia.OpcServer {

  /// <summary>
  /// Link eines Baums. Stellt einen Knoten dar.
  /// </summary>
  internal class TreeLink {
    // Inhalt des Knotens
    private string data;

    // Vaterknoten des Links
    private TreeLink parent;

    // Ggf. Kinder des Knotens
    private LinkedList<TreeLink> childs;

    #region Konstruktoren

    public TreeLink() {
      childs = new LinkedList<TreeLink>();
    }

    public TreeLink(string data) : this() {
      this.data = data;
    }

    public TreeLink(string data, TreeLink parent) : this(data) {
      this.parent = parent;
    }

    #endregion

    #region Eigenschaften

    internal TreeLink Parent {
      get {
        return parent;
      }
    }

    public string Data {
      get {
        return data;
      }
    }

    internal LinkedList<TreeLink> Childs {
      get { return childs; }
    }

    public bool HasChildren {
      get { return childs.Count > 0; }
    }
    #endregion

    #region Methoden

    /// <summary>
    /// Löscht alle Knoten samt aller Ihrer Kinder. Existiert der aktuelle Knoten,
    /// muss er anschließend von der Liste seines Vaters entfernt werden.
    /// </summary>
    public void Clear() {

      // Children are emptied depth-first before the list itself is dropped; the node's own parent
      // list still holds this node.
      if (HasChildren) {
        foreach (TreeLink child in Childs) {
          //vorher allen Kindern Bescheid sagen, dass sie ebenfalls zu löschen sind
          child.Clear();
        }
        //danach erst sich selbst löschen
        Childs.Clear();

      }

      // Data becomes an empty string, so a later search for "" can match a cleared node.
      data = string.Empty;
    }

    /// <summary>
    /// Prüft, ob dieser Link (ggf. rekursiv inklusive Kind Knoten) 
    /// die gesuchten Daten bereits enthält.
    /// </summary>
    /// <param name="data">Inhalt der gesucht wird</param>
    /// <returns>true, wenn der Link oder dessen Kinder die gesuchten Werte enthalten, false sonst</returns>
    public bool Contains(string data) {
      // Search is depth-first, children before the node itself, so the result is true if any node
      // in the subtree matches.
      foreach (TreeLink child in Childs) {
        //vorher allen Kindern Bescheid sagen, dass sie prüfen sollen
        if (child.Contains(data)) {
          return true;
        }
      }
      //wenn von den Kindern noch keiner auf true meldet, dann prüfen wir zuletzt selbst
      if (this.data == data) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Prüft, ob einer der Kind-Knoten nur eine Ebene unter diesem Link den Wert enthält.
    /// Die Suche erfolgt NICHT mehr als eine Ebene unter diesem Link.
    /// </summary>
    /// <param name="data">Inhalt der gesucht wird</param>
    /// <returns>true, wenn die Kinder (eine Ebene tief) die gesuchten Werte enthalten, false sonst</returns>
    public bool DirectContains(string data) {
      foreach (TreeLink child in Childs) {
        if (child.data == data) {
          return true;
        }
      }
      return false;
    }

    public IEnumerable<TreeLink> Children {
      get {
        foreach (TreeLink child in childs) {
          yield return child;
        }
      }
    }


    /// <summary>
    /// Durchläuft alle Kinder bis zum gewünschten Knoten und gibt diesen zurück.
    /// Gibt null zurück, wenn der Knoten nicht gefunden werden konnte.
    /// </summary>
    private TreeLink FindNode(string data) {
      // Returns the first match in pre-order over the children, then the node itself; with
      // duplicate data the earliest such match wins.
      foreach (TreeLink child in Childs) {
        if (child.data == data) {
          return child;
        }
        if (child.HasChildren) {
          TreeLink result = child.FindNode(data);
          if (result != null) {
            return result;
          }
        }
      }
      if (this.data == data) {
        return this;
      }
      return null;
    }

    /// <summary>
    /// Only the first child; null when there are none.
    /// </summary>
    public TreeLink Child {
      get {
        if (Childs.Count > 0) {
          return Childs.First.Value;
        } else {
          return null;
        }
      }
    }

    /// <summary>
    /// The key is searched in the whole subtree, this node included; null when nothing matches.
    /// </summary>
    public TreeLink this[string key] {
      get {
        return FindNode(key);
      }
    }

    /// <summary>
    /// Erzeugt ein neues Kind für den aktuellen Link.
    /// </summary>
    /// <param name="data">Daten die im Link liegen sollen</param>
    /// <returns>Gibt den neu erstellten Link zurück</returns>
    public TreeLink AddChild(string data) {
      // New children are appended at the end, so Child keeps returning the first one added.
      TreeLink child = new TreeLink(data, this);
      childs.AddLast(child);
      return child;
    }

    #endregion
  }

}
