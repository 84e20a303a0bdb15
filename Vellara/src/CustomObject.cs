/*
 * Base for objects whose state is kept in VELLARA extended data on a drawing object. Both
 * constructors read that data and take the custom object type from its second value, leaving the
 * type at its default when the object carries no such data. One constructor works on a wrapper,
 * the other on a raw DBObject that it wraps.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    public class CustomObject
    {
        /// <summary>
        /// Stays at the enum's default value when the support object has no VELLARA extended data.
        /// </summary>
        protected CustomObjectType customObjectType;
        protected readonly IDBObjectWrapper supportObject;

        public CustomObjectType CustomObjectType
        {
            get { return this.customObjectType; }
        }

        public IDBObjectWrapper SupportEntity => this.supportObject;

        protected CustomObject(IDBObjectWrapper supportObject)
        {
            if (supportObject == null)
            {
                throw new ArgumentNullException("supportObject");
            }

            this.supportObject = supportObject;
            TypedValue[] tvArray  = supportObject.GetXDataForApplication("VELLARA");
            // An empty array means no data for this application, so the object keeps its default
            // type.
            if (tvArray.Length == 0)
            {
                return;
            }

            this.InitializeFieldsFromXData(tvArray, supportObject.Handle);
        }

        /// <summary>
        /// Requires at least three values, and the second must have type code 1070, the extended
        /// data code for a 16-bit integer, which holds the object type. Fewer values or another
        /// code throws WrongExtendedDataException naming the object's handle.
        /// </summary>
        private void InitializeFieldsFromXData(TypedValue[] values, Handle supportObjectHandle)
{
            if (values.Length < 3)
            {
                throw new WrongExtendedDataException(
                    $"Les données étendues de l'objet avec le maintien {supportObjectHandle} ne sont pas correctes" 
                    + " (elles contiennent moins de 3 valeurs.");
            }

            if (values[1].TypeCode != 1070)
            {
                throw new WrongExtendedDataException("Problème de lecture du type d'objet dans les données" + 
                    $" étendues de l'objet avec le maintien {supportObjectHandle}.");
            }

            this.customObjectType = (CustomObjectType)values[1].Value;
        }

        public CustomObject(DBObject supportObject)
        {
            this.supportObject = new DBObjectWrapper(supportObject) ?? throw new ArgumentNullException("supportObject");

            using (ResultBuffer rb = supportObject.GetXDataForApplication("VELLARA"))
            {
                // AutoCAD returns null rather than an empty buffer when the object has no extended
                // data for the application.
                if (rb == null)
                {
                    return;
                }

                TypedValue[] tvArray = rb.AsArray();
                InitializeFieldsFromXData(tvArray, supportObject.Handle);
            }
        }

        /// <summary>
        /// True for any object with VELLARA extended data, without checking that the data is well
        /// formed.
        /// </summary>
        public static bool IsCustomObject(DBObject dbo)
        {
            if (dbo == null)
            {
                throw new ArgumentNullException("dbo");
            }

            using (ResultBuffer rb = dbo.GetXDataForApplication("VELLARA"))
            {
                return rb != null;
            }
        }
    }
}
