/*
 * Combo box item that pairs a rebar grid designation type with fixed display text.
 */
using System;
using Vellara.RebarGridServices;

namespace Vellara.DrawingConfigurationServices
{
    public class RebarGridDesignationsComboBoxDataItem
    {
        public string DisplayValue
        {
            get
            {
                switch (Value)
                {
                    case RebarGridDesignationTypes.Classic:
                        return "Dimensions (5/5/150/150 par exemple)";
                    case RebarGridDesignationTypes.Adets:
                        return "Adets";
                    // RebarGridDesignations creates one item for every enum value, so a value with
                    // no case here throws NotSupportedException as soon as its text is read.
                    default:
                        throw new NotSupportedException(string.Format("Not supported value: {0}", Value));
                }
            }
        }

        public RebarGridDesignationTypes Value { get; }

        public RebarGridDesignationsComboBoxDataItem(RebarGridDesignationTypes value)
        {
            Value = value;
        }
    }
}
