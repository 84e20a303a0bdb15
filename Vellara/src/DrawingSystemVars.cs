using Autodesk.AutoCAD.DatabaseServices;
using Vellara.DistributionDimServices;
using Vellara.Exceptions;
using Vellara.MarkBlockServices;
using Vellara.RebarGridServices;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Gestions des variables du dessin
    /// </summary>
    public class DrawingSystemVars
    {
        #region Constants

        /// <summary>
        /// Updated in 2014 09 16
        /// First version for a public version.
        /// </summary>
        private const short CURRENT_DATABASE_REVISION = 3;

        /// <summary>
        /// Révision de la base de donnée du dessin
        /// </summary>
        private const string DATABASE_REVISION = "DATABASEREVISION";

        /// <summary>
        /// Format des annotations des cotations de distribution
        /// </summary>
        private const string DISTRIBUTION_DIM_TEXT_FORMAT = "DISTDIMTXTFMT";

        /// <summary>
        /// La variable système des unités
        /// </summary>
        public const string UNITS = "UNITS";

        /// <summary>
        /// Le type de désignation des grilles de renfort
        /// </summary>
        private const string REBAR_GRID_DESIGNATION = "REBARGRIDDESIGNATION";

        private const string MARK_TYPE_MODE = "MARKTYPEMODE";
        private const string CULTURE = "CULTURE";

        #endregion

        #region Fields

        /// <summary>
        /// Nom du dictionaire de l'appication actuelle
        /// </summary>
        private readonly string appName;

        /// <summary>
        /// La base de donnée de l'application
        /// </summary>
        private readonly IDatabaseWrapper database;

        /// <summary>
        /// Open close transaction with which this class is working
        /// </summary>
        private readonly IOpenCloseTransactionWrapper openCloseTransaction;

        /// <summary>
        /// Le nom  du dicionaire courant
        /// </summary>
        private readonly string rds;

        #endregion

        #region Private fields

        /// <summary>
        /// Dictionaire de l'appication actuelle
        /// </summary>
        private IDBDictionaryWrapper appDictionary;

        /// <summary>
        /// Transaction avec laquelle on travaille (top transaction or OpenCloseTransaction)
        /// </summary>
        private ITransactionWrapper Transaction
        {
            get
            {
                var trOrOct = openCloseTransaction ?? database.TransactionManager.TopTransaction;

                if (trOrOct == null)
                {
                    throw new NullVariableException("trOrOct");
                }

                return trOrOct;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingSystemVars"/> class.
        /// </summary>
        /// <param name="database">The db.</param>
        /// <param name="rds">The rds.</param>
        /// <param name="appName">Name of the app.</param>
        /// <param name="openCloseTransaction">Open close transaction with which this class is working</param>
        public DrawingSystemVars(IDatabaseWrapper database, string rds, string appName, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (rds == null)
            {
                throw new ArgumentNullException("rds");
            }
            if (appName == null)
            {
                throw new ArgumentNullException("appName");
            }

            this.database = database;
            this.rds = rds;
            this.appName = appName;
            this.openCloseTransaction = openCloseTransaction;
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingSystemVars"/> class.
        /// </summary>
        /// <param name="database">The db.</param>
        /// <param name="rds">The rds.</param>
        /// <param name="appName">Name of the app.</param>
        /// <param name="openCloseTransaction">Open close transaction with which this class is working</param>
        public DrawingSystemVars(Autodesk.AutoCAD.DatabaseServices.Database database, string rds, string appName, OpenCloseTransaction openCloseTransaction = null)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            if (rds == null)
            {
                throw new ArgumentNullException("rds");
            }
            if (appName == null)
            {
                throw new ArgumentNullException("appName");
            }

            this.database = new DatabaseWrapper(database);
            this.rds = rds;
            this.appName = appName;
            this.openCloseTransaction = (openCloseTransaction == null) ? null : new OpenCloseTransactionWrapper(openCloseTransaction);
        }

        /// <summary>
        /// Gets the application dictionary.
        /// </summary>
        /// <param name="openMode">The open mode.</param>
        /// <returns></returns>
        private IDBDictionaryWrapper GetApplicationDictionary(OpenMode openMode = OpenMode.ForRead)
        {
            if (appDictionary != null)
            {
                return appDictionary;
            }

            if (Transaction == null) { throw new NullMemberException("Transaction"); }

            var namedDictionary = (IDBDictionaryWrapper)Transaction.GetObject(database.NamedObjectsDictionaryId, openMode, false);

            IDBDictionaryWrapper mainDictionary;
            // Set a dictionary on the drawing if it doesn't exist in the drawing
            if (namedDictionary.Contains(rds))
            {
                mainDictionary = (IDBDictionaryWrapper)Transaction.GetObject(namedDictionary[rds], openMode, false);
            }
            else
            {
                mainDictionary = database.NewDBDictionary();
                namedDictionary.SetAt(rds, mainDictionary);
                Transaction.AddNewlyCreatedDBObject(mainDictionary, true);
            }

            // Set a dictionary on the drawing if it doesn't exist in the drawing
            if (mainDictionary.Contains(appName))
            {
                appDictionary = (IDBDictionaryWrapper)Transaction.GetObject(mainDictionary[appName], openMode, false);
            }
            else
            {
                appDictionary = database.NewDBDictionary();
                mainDictionary.SetAt(appName, appDictionary);
                Transaction.AddNewlyCreatedDBObject(appDictionary, true);
            }

            return appDictionary;
        }

        /// <summary>
        /// Gets the culture.
        /// </summary>
        public CultureInfo GetCulture()
        {
            var defaultCultureLCID = Cultures.CultureInfos.Any(ci => ci.Name.Equals(UserSettingsManager.Instance.Settings.DefaultCultureForNewDrawing))
                ? new CultureInfo(UserSettingsManager.Instance.Settings.DefaultCultureForNewDrawing).LCID
                : Cultures.CultureInfos.First().LCID; // In case of a bad UserSettingsManager.Instance.Settings.DefaultCultureForNewDrawing value

            var cultureLCID = (int) GetProperty(CULTURE, defaultCultureLCID);
            return new CultureInfo(cultureLCID);
        }

        /// <summary>
        /// Gets the database revision.
        /// </summary>
        /// <returns></returns>
        public short GetDatabaseRevision()
        {
            return (short)GetProperty(DATABASE_REVISION, CURRENT_DATABASE_REVISION);
        }

        /// <summary>
        /// Gets the distribution dim text format.
        /// </summary>
        public DistributionDimTextFormatEnum GetDistributionDimTextFormat()
        {
            return (DistributionDimTextFormatEnum) GetProperty(DISTRIBUTION_DIM_TEXT_FORMAT, UserSettingsManager.Instance.Settings.DistDimTextFormat);
        }

        public MarkTypeMode GetMarkTypeMode()
        {
            return (MarkTypeMode)GetProperty(MARK_TYPE_MODE, (short)UserSettingsManager.Instance.Settings.MarkTypeMode);
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        private object GetProperty(string name, object defaultValue)
        {
            IDBDictionaryWrapper appDictionary = GetApplicationDictionary(OpenMode.ForWrite);

            if (!appDictionary.Contains(name))
            {
                return defaultValue;
            }
            var prop = (IXrecordWrapper)Transaction.GetObject(appDictionary[name], OpenMode.ForRead, false);
            if (prop.Data.Length == 0)
            {
                return defaultValue;
            }
            return prop.Data[0].Value;
        }

        /// <summary>
        /// Gets the type de désignation des grilles de renfort
        /// </summary>
        public RebarGridDesignationTypes GetRebarGridDesignationType()
        {
            return (RebarGridDesignationTypes)GetProperty(REBAR_GRID_DESIGNATION, (short)UserSettingsManager.Instance.Settings.RebarGridDesignationType);
        }

        /// <summary>
        /// Gets the units.
        /// </summary>
        /// <returns></returns>
        public Units GetUnits()
        {
            return (Units) GetProperty(UNITS, (short)UserSettingsManager.Instance.Settings.DrawingUnits);
        }

        /// <summary>
        /// Sets the culture.
        /// </summary>
        public void SetCulture(CultureInfo culture)
        {
            SetProperty(CULTURE, culture.LCID);
        }

        /// <summary>
        /// Sets the database revision.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetDabaseRevision(short value)
        {
            SetProperty(DATABASE_REVISION, value);
        }

        /// <summary>
        /// Sets the distribution dim text format.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetDistributionDimTextFormat(DistributionDimTextFormatEnum value)
        {
            SetProperty(DISTRIBUTION_DIM_TEXT_FORMAT, (short) value);
        }

        public void SetMarkTypeMode(MarkTypeMode value)
        {
            SetProperty(MARK_TYPE_MODE, (short) value);
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="System.ApplicationException"></exception>
        private void SetProperty(string name, object value)
        {
            var prop = database.NewXrecord();

            database.AddDBObject(prop);
            Transaction.AddNewlyCreatedDBObject(prop, true);

            var data = new List<TypedValue>();
            if (value is double)
            {
                data.Add(new TypedValue((short)DxfCode.Real, value));
            }
            else if (value is short)
            {
                data.Add(new TypedValue((short)DxfCode.Int16, value));
            }
            else if (value is int)
            {
                data.Add(new TypedValue((short)DxfCode.Int32, value));
            }
            else if (value is string)
            {
                data.Add(new TypedValue((short)DxfCode.XTextString, value));
            }
            else if (value is bool)
            {
                data.Add(new TypedValue((short)DxfCode.Int16, ((bool)value) ? 1 : 0));
            }
            else if (value is Handle)
            {
                data.Add(new TypedValue((short)DxfCode.Handle, value));
            }
            else
            {
                throw new ApplicationException(string.Format("Ce type n'est pas supporté ({0})", value.GetType()));
            }

            prop.Data = data.ToArray();

            GetApplicationDictionary(OpenMode.ForWrite).SetAt(name, prop);
        }

        /// <summary>
        /// Sets the type de désignation des grilles de renfort
        /// </summary>
        public void SetRebarGridDesignationType(RebarGridDesignationTypes value)
        {
            SetProperty(REBAR_GRID_DESIGNATION, (short)value);
        }

        /// <summary>
        /// Sets the units.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetUnits(Units value)
        {
            SetProperty(UNITS, (short) value);
            DefaultsPaletteSet.PaletteControl.SetUnits(value);
        }
    }
}
