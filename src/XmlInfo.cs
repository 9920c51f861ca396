using System.Xml;
using UnityEngine;

public class XmlInfo
{
	private int _id;
	public int id
	{
		get
		{
			return _id;
		}
	}

	public XmlInfo()
	{}

	/// <summary>
	/// Reads the XML text of a TextAsset from Resources.
	/// </summary>
	public XmlInfo(string _assetName)
	{
		XmlDocument _xml = new XmlDocument();
		_xml.LoadXml(Resources.Load<TextAsset>(_assetName).text);
		Parse(_xml.DocumentElement);
	}

	public XmlInfo(XmlDocument _xml)
	{
		Parse(_xml.DocumentElement);
	}

	public virtual void Parse(XmlNode _xml)
	{
		_id = ParseInt(_xml.Attributes.GetNamedItem("id"));
	}

	/// <summary>
	/// A missing attribute (null) gives 0.
	/// </summary>
	protected int ParseInt(XmlNode _node)
	{
		return _node == null ? 0 : int.Parse(_node.Value);
	}
}
