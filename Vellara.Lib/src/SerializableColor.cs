/*
 * Colour setting stored as two XML attributes: a colour number and the method used to read it, by
 * default colour 7 by ACI. XmlSerializer needs the parameterless constructor to create instances.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Vellara
{
	public class SerializableColor
	{
		[XmlAttribute]
		public int Color { get; set; } = 7;

		/// <summary>
		/// With DefaultValue, XmlSerializer leaves the attribute out when it equals ByAci and a
		/// missing attribute keeps the initializer's value.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(ColorMethod.ByAci)]
		public ColorMethod ColorMethod { get; set; } = ColorMethod.ByAci;

		public SerializableColor()
		{
			
		}

		public SerializableColor(int colorIndex)
		{
			Color = colorIndex;
		}
	}
}
