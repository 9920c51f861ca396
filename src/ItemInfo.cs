/*
 * Reads a grid row, column and type from an XML node's attributes, on top of what the XmlInfo base
 * parses, and exposes them as read-only properties.
 */
using System.Xml;
using UnityEngine;

public class ItemInfo : XmlInfo
{
	private int _row;
	public int row
	{
		get
		{
			return _row;
		}
	}

	private int _col;
	public int col
	{
		get
		{
			return _col;
		}
	}

	private int _type;
	public int type
	{
		get
		{
			return _type;
		}
	}

	public ItemInfo()
	{}
	
	public ItemInfo(string assetName) : base(assetName)
	{}
	
	public ItemInfo(XmlDocument xml) : base(xml)
	{}
	
	public override void Parse(XmlNode xml)
	{	
		// Base parsing runs first; then the three attributes are read by name.
		base.Parse(xml);
		_row = ParseInt(xml.Attributes.GetNamedItem("row"));
		_col = ParseInt(xml.Attributes.GetNamedItem("col"));
		_type = ParseInt(xml.Attributes.GetNamedItem("type"));
	}
}
