/*
 * Combo box item that pairs a drawing unit with fixed French display text; any Units value without
 * a case throws NotSupportedException when its text is read.
 */
using System;

namespace Vellara.DrawingConfigurationServices
{
	public class UnitsComboBoxDataItem
	{
		public string DisplayValue
		{
			get
			{
				switch (Value)
				{
					case Units.Centimeters:
						return "Centimètres";
					case Units.Meters:
						return "Mètres";
					case Units.Millimeters:
						return "Millimètres";
					default:
						throw new NotSupportedException(string.Format("Not supported value: {0}", Value));
				}
			}
		}

		public Units Value { get; }

		public UnitsComboBoxDataItem(Units value)
		{
			Value = value;
		}
	}
}
