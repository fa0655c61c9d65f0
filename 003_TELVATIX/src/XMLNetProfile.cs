/*
 * Keeps settings as elements of an XML document, grouped under one section element below the root.
 * Values are read and written as bool, int, double or string text. Every Read and Write call works
 * on the in-memory document, and only Load and Save touch the file. FindEntry and SetEntry walk
 * the same path: the section name, then the entry, split on '/' when simplePath is set. Reads fall
 * back to a default when the path is missing, while SetEntry creates any missing elements along
 * the way.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Specialized;
using System.Windows.Forms;

public class XMLNetProfile
{
    /// <summary>
    /// The in-memory settings tree that all Read and Write calls use; Load fills it from the file
    /// and Save writes it back.
    /// </summary>
    public XmlDocument profileDocument;
    public string profileFileSpec, sectionName;
    public bool simplePath;
    
    public XMLNetProfile(string profileFileSpec, string sectionName, bool simplePath)
    {
        this.profileFileSpec = profileFileSpec;
        this.sectionName = sectionName;
        this.simplePath = simplePath;
        profileDocument = new XmlDocument();
        // A null resolver stops the document from fetching external DTDs or entities while
        // loading.
        profileDocument.XmlResolver = null;
    }
    
    public bool Load()
    {
        bool result = true;   
        try
        {
            // Only XmlException is caught here; a malformed file returns false, while a missing or
            // unreadable file throws to the caller.
            profileDocument.Load(profileFileSpec);
        }
        catch (XmlException ex)
        {
            string message = "Load Warning - " + ex.Message;
            MessageBox.Show(message, "XMLNetProfile");
            result = false;
        }
        return result;
    }
    
    public bool Save()
    {
        bool result = true;
        XmlTextWriter writer = null;
        try
        {
            // Creates or overwrites the file and encodes it as ASCII.
            writer = new XmlTextWriter(profileFileSpec, Encoding.ASCII);
            writer.Formatting = Formatting.Indented;
            profileDocument.WriteContentTo(writer);
        }
        catch (XmlException ex)
        {
            string message = "Save Warning - " + ex.Message;
            MessageBox.Show(message, "XMLNetProfile");
            result = false;
        }
        finally
        {
            // Closed whatever is thrown, so the file is never left open.
            if (writer != null)
                writer.Close();
        }
        return result;
    }
    
    public bool ReadBool(string entry, bool defaultValue)
    {
        XmlNode node = FindEntry(entry);
        bool result = defaultValue;
        if (node != null)
        {
            // Only the exact text True counts, so true, 1 or yes all read as false.
            result = (node.InnerText == Boolean.TrueString);
        }
        return result;
    }
    
    public bool ReadBool(string entry)
    {
        XmlNode node = FindEntry(entry);
        bool result = false;
        if (node != null)
        {
            result = (node.InnerText == Boolean.TrueString);
        }
        return result;
    }
    
    public int ReadInt(string entry, int defaultValue)
    {
        XmlNode node = FindEntry(entry);
        int result = defaultValue;
        if (node != null)
        {
            // The default applies only when the element is missing; text such as abc throws
            // FormatException instead.
            result = Convert.ToInt32(node.InnerText);
        }
        return result;
    }
    
    public int ReadInt(string entry)
    {
        XmlNode node = FindEntry(entry);
        int result = 0;
        if (node != null)
        {
            result = Convert.ToInt32(node.InnerText);
        }
        return result;
    }
    
    public double ReadDouble(string entry, double defaultValue)
    {
        XmlNode node = FindEntry(entry);
        double result = defaultValue;
        if (node != null)
        {
            // This parse and WriteDouble's formatting both use the current culture.
            result = Convert.ToDouble(node.InnerText);
        }
        return result;
    }
    
    public double ReadDouble(string entry)
    {
        XmlNode node = FindEntry(entry);
        double result = 0.0;
        if (node != null)
        {
            result = Convert.ToDouble(node.InnerText);
        }
        return result;
    }
    
    public string ReadString(string entry, string defaultValue)
    {
        XmlNode node = FindEntry(entry);
        string result = defaultValue;
        if (node != null)
        {
            result = node.InnerText;
        }
        return result;
    }
    
    public string ReadString(string entry)
    {
        string result = "";
        XmlNode node = FindEntry(entry);
        if (node != null)
        {
            result = node.InnerText;
        }
        return result;
    }
    
    public void WriteBool(string entry, bool value)
    {
        // Writes True or False, the forms that ReadBool accepts.
        SetEntry(entry, value.ToString());
    }
    
    public void WriteInt(string entry, int value)
    {
        SetEntry(entry, value.ToString());
    }
    
    public void WriteDouble(string entry, double value)
    {
        SetEntry(entry, value.ToString());
    }
    
    public void WriteString(string entry, string value)
    {
        SetEntry(entry, value);
    }
    
    public XmlNode FindEntry(string entry)
    {
        XmlNode searchNode, foundNode;
        StringCollection sc = new StringCollection();
        
        // The walk starts at the root element, so the section must be a direct child of the root.
        searchNode = profileDocument.DocumentElement;
        
        sc.Add(sectionName);
        
        if (simplePath)
            sc.AddRange(entry.Split(new char[] { '/' }));
        else
            sc.Add(entry);
            
        foreach (string nodeName in sc)
        {
            // Once a name is not found, the node stays null and the remaining names are skipped.
            if (searchNode != null)
            {
                foundNode = searchNode.FirstChild;
                while (foundNode != null)
                {
                    // Names are compared case-sensitively, and the first matching sibling wins.
                    if (foundNode.Name == nodeName)
                    {
                        break;
                    }
                    foundNode = foundNode.NextSibling;
                }
                searchNode = foundNode;
            }
        }
        
        return searchNode;
    }

    public void SetEntry(string entry, string innerText)
    {
        XmlNode searchNode, foundNode;
        StringCollection sc = new StringCollection();
        
        searchNode = profileDocument.DocumentElement;
        if (searchNode == null)
        {
            // An empty document gets a root named profile, so the walk has a place to start.
            searchNode = profileDocument.CreateElement("profile");
            profileDocument.AppendChild(searchNode);
        }
        
        sc.Add(sectionName);
        
        if (simplePath)
            sc.AddRange(entry.Split(new Char[] { '/' }));
        else
            sc.Add(entry);
            
        foreach (string nodeName in sc)
        {
            foundNode = searchNode.FirstChild;
            while (foundNode != null)
            {
                if (foundNode.Name == nodeName)
                {
                    break;
                }
                foundNode = foundNode.NextSibling;
            }
            // Each missing element on the path is created and appended, so writing a/b with
            // section S builds S, a and b as needed.
            if (foundNode == null)
            {
                foundNode = profileDocument.CreateElement(nodeName);
                searchNode.AppendChild(foundNode);
            }
            searchNode = foundNode;
        }
        
        // Setting InnerText replaces any existing children of the final element with this text.
        searchNode.InnerText = innerText;
    }
    
}
