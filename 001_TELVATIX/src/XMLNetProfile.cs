/*
 * Reads and writes typed settings in an XML file, under one section element below the document
 * root. Load and Save move the whole document between memory and profileFileSpec. Reads and writes
 * act only on the in-memory profileDocument, so writes reach the file only after Save. Read
 * methods find a node with FindEntry and return a default when the path is missing. Write methods
 * turn values into strings and let SetEntry create any missing elements.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml;
using System.Text;

public class XMLNetProfile {
	public XmlDocument profileDocument;	// the actual XML document
	public string profileFileSpec;	// full file path
	public string sectionName;		// section header
	public bool simplePath;			// true if all path elements are element names (not attribute nodes)

	public XMLNetProfile(string profileFileSpec, string sectionName, bool simplePath) {
		this.profileFileSpec = profileFileSpec;
        this.sectionName = sectionName;
		this.simplePath = simplePath;
		this.profileDocument = new XmlDocument();
		// With no resolver, external resources referenced by the file are not fetched during Load.
		this.profileDocument.XmlResolver = null;
	}
	// load the file
	public bool Load()
	{
		bool ok = true;

		try {
			// Only XmlException is caught and reported; file-system errors such as a missing file
			// are not caught here and reach the caller.
			profileDocument.Load(profileFileSpec);
		} catch(XmlException e) {
			MessageBox.Show("Load Warning - " + e.Message, "XMLNetProfile");
			ok = false;
		}
		return ok;
	}
	
	public bool Save()
	{
		XmlTextWriter writer = null;
		bool ok = true;
		
		try {
			writer = new XmlTextWriter(profileFileSpec, System.Text.Encoding.ASCII);
			writer.Formatting = Formatting.Indented;
			profileDocument.WriteContentTo(writer);
		} catch (XmlException e) {
			MessageBox.Show("Save Warning - " + e.Message, "XMLNetProfile");
			ok = false;
		} finally {
			// Closed whatever is thrown, so the file is never left open.
			if (writer != null)
				writer.Close();
		}
		return ok;
	}

	public bool ReadBool(string entry, bool defaultValue)
	{
		XmlNode node;
		bool value;

		node = FindEntry(entry);
		value = defaultValue;
		if(node != null)
			value = ((node.InnerText == bool.TrueString) ? true : false);
			
		return value;
	}

	// read a boolean entry (section/entry)
	public bool ReadBool(string entry)
	{
		XmlNode node;
		bool value;

		node = FindEntry(entry);
		value = false;
		if(node != null)
			value = ((node.InnerText == bool.TrueString) ? true : false);
			
		return value;
	}

	public int ReadInt(string entry, int defaultValue)
	{
		XmlNode node;
		int value;

		node = FindEntry(entry);
		value = defaultValue;
		if(node != null) {
			// The default applies only to a missing node; empty or non-numeric text makes
			// Convert.ToInt32 throw a FormatException.
			value = Convert.ToInt32(node.InnerText);
		}			
		return value;
	}


	public int ReadInt(string entry)
	{
		XmlNode node;
		int value;

		node = FindEntry(entry);
		value = 0;
		if(node != null) {
			value = Convert.ToInt32(node.InnerText);
		}			
		return value;
	}

	public double ReadDouble(string entry, double defaultValue)
	{
		XmlNode node;
		double value;

		node = FindEntry(entry);
		value = defaultValue;
		if(node != null)
			value = Convert.ToDouble(node.InnerText);
			return value;
	}


	public double ReadDouble(string entry)
	{
		XmlNode node;
		double value;

		node = FindEntry(entry);
		value = 0.0;
		if(node != null)
			value = Convert.ToDouble(node.InnerText);
			
		return value;
	}


	public string ReadString(string entry, string defaultValue)
	{
		XmlNode node;
		string s;

		node = FindEntry(entry);
		s = defaultValue;
		if(node != null)
			s = node.InnerText;
		return s;
	}


	public string ReadString(string entry)
	{
		// A missing entry yields an empty string.
		string s = "";
		XmlNode node;

		node = FindEntry(entry);
		if(node != null)
			s = node.InnerText;
		return s;
	}

	public void WriteBool(string entry, bool value)
	{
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


	// find the specified path entry
	public XmlNode FindEntry(string entry)
	{
		XmlNode head,node;
		StringCollection path = new StringCollection();

		// Example: with section "cfg", simplePath set and entry "axis/x", the path is cfg, axis,
		// x, and the match is the root's cfg/axis/x element.
		head = profileDocument.DocumentElement;
		path.Add(sectionName);
		if(simplePath) {
			path.AddRange(entry.Split('/'));
		} else {
			// Without simplePath, the whole entry, slashes included, is compared as one name.
			path.Add(entry);
		}
		foreach(string element in path) {
			if(head != null) {
				// Only direct children are searched, and the first with a matching name wins; once
				// head is null, later elements are skipped and null is returned.
				node = head.FirstChild;
				while(node != null && node.Name != element)
					node = node.NextSibling;
				head = node;
			}
		}
		return head;
	}

	// set the specified entry
	public void SetEntry(string entry, string innerText)
	{
		XmlNode head,node;
		StringCollection path = new StringCollection();

		head = profileDocument.DocumentElement;
		if(head == null) {
			// Creates a root when the document is empty, so writes work without a prior Load.
			head = profileDocument.CreateElement("profile");
			profileDocument.AppendChild(head);
		}
		path.Add(sectionName);
		if(simplePath) {
			path.AddRange(entry.Split('/'));
		} else {
			path.Add(entry);
		}

		foreach(string element in path) {
			node = head.FirstChild;
			while(node != null && node.Name != element)
				node = node.NextSibling;
			// Missing path elements are appended, while an existing first match is reused, so
			// repeated writes update one node.
			if(node == null) {
				// add the new element
				node = profileDocument.CreateElement(element);
				head.AppendChild(node);
			}
			head = node;
		}
		// finally replace node text
		head.InnerText = innerText;
	}
};
