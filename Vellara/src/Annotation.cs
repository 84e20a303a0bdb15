using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using System;
using System.Collections.Generic;

namespace Vellara
{
    /// <summary>
    /// Objet Vellara de base pour du texte sur le dessin.
    /// </summary>
    /// <remarks>Cette classe est conçue pour recevoir du texte intégré dans un bloc dynamique comprenant
    /// un ou plusieurs attributs.
    /// </remarks>
    public class Annotation : CustomObject
    {
        /// <summary>
        /// Longueur toujours constante d'un dogleg.
        /// </summary>
        public const int DOGLEG_LENGTH = 4;

        /// <summary>
        /// Contour du shape ou d'un autre booléen.
        /// </summary>
        public IObjectIdWrapper BarId
        {
            get { return barId; }
            set
            {
                if (!value.IsNull && value.ObjectClass.DxfName != "LWPOLYLINE")
                    throw new ArgumentException(DrawingStrings.BarIdMustLinkToPolyline);
                barId = value;
            }
        }
        /// <summary>
        /// MLEADER lié par une association MLEADERSTYLE.
        /// </summary>
        public IObjectIdWrapper MLeaderId
        {
            get { return mLeaderId; }
            set
            {
                if (!value.IsNull && value.ObjectClass.DxfName != "MULTILEADER")
                    throw new ArgumentException(string.Format(DrawingStrings.MarkBlockIdMustLinkToMLeader, value.ObjectClass.DxfName));
                mLeaderId = value;
            }
        }

        /// <summary>
        /// Renvoie le nom du style de texte à utiliser pour créer une annotation de type FontedText ou Objet de la classe FontedText.
        /// </summary>
        public static string TextStyleName
        {
            get
            {
                return Extension.AddInProperties.Name + "-Arial";
            }
        }

        /// <summary>
        /// Permet de construire un annotation à partir d'une DBObject existant.
        /// </summary>
        /// <param name="supportObject">Objet support modification.</param>
        public Annotation(IDBObjectWrapper supportObject)
            : base(supportObject)
        {
            if (supportObject == null)
                throw new ArgumentNullException("supportObject");
            TypedValue[] typedValues = supportObject.GetXDataForApplication("VELLARA");
            if (typedValues.Length > 0)
            {
                if (supportObject.Database == null)
                    throw new NullMemberException("Database");
                barId = supportObject.Database.GetObjectId(AutoCADUtility.StringToHandle((string)typedValues[2].Value));
                mLeaderId = supportObject.Database.GetObjectId(AutoCADUtility.StringToHandle((string)typedValues[3].Value));
            }
        }

        /// <summary>
        /// Renvoie l'identifiant d'un MLEADERSTYLE en créant un ou plusieurs si besoin est.
        /// </summary>
        /// <param name="application">Application AutoCAD contenant l'outil à construire.</param>
        /// <param name="scale">Échelle de la vue utilisée.</param>
        /// <param name="blockContentId">Identifiant du BTR du bloc. Il se trouve dans des définitions de blocaes et pas dans des références.</param>
        /// <param name="enableDogleg">Indique si le MLEADER contient un dogleg (vraie) ou non (faux)</param>
        /// <param name="forRake">Indique si le MLEADER est pour un râteau (vraie) ou non (faux)</param>
        /// <param name="openCloseTransaction">Transaction OptionClose à utiliser. Utilisé en particulier pour les tests.</param>
        /// <returns>Identifiant du MLEADERSTYLE.</returns>
        public static IObjectIdWrapper GetOrCreateMLeaderStyle(IApplicationWrapper application, double scale, IObjectIdWrapper blockContentId, bool enableDogleg = true, bool forRake = false, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (application == null)
                throw new ArgumentNullException("application");
            if (blockContentId == null)
                throw new ArgumentNullException("blockContentId");
            if (!blockContentId.IsValidAndNotErased())
                throw new ArgumentException("ID of block content must be valid.", "blockContentId");
            IDatabaseWrapper database = blockContentId.Database;
            if (database == null)
                throw new NullVariableException("database");
            ITransactionWrapper trOrOct = openCloseTransaction ?? database.TransactionManager.TopTransaction;
            if (trOrOct == null)
                throw new NullVariableException("trOrOct");
            IBlockTableRecordWrapper space = (IBlockTableRecordWrapper)trOrOct.GetObject(blockContentId, OpenMode.ForRead, false);
            IDBDictionaryWrapper mLeaderStyleDico = (IDBDictionaryWrapper)trOrOct.GetObject(database.MLeaderStyleDictionaryId, OpenMode.ForRead, false);
            string mLeaderStyleName = Extension.AddInProperties.Name;
            if (UserSettingsManager.Instance.Settings.MarkBlockName == null)
                throw new NullMemberException("MarkBlockName");
            if (UserSettingsManager.Instance.Settings.BalloonBlockName == null)
                throw new NullMemberException("BalloonBlockName");
            if (space.Name.StartsWith(UserSettingsManager.Instance.Settings.MarkBlockName, StringComparison.OrdinalIgnoreCase))
                mLeaderStyleName += "-MarkBlock";
            else if (space.Name.StartsWith(UserSettingsManager.Instance.Settings.BalloonBlockName, StringComparison.OrdinalIgnoreCase))
                mLeaderStyleName += "-Balloon";
            if (space.Name.EndsWith("-Left", StringComparison.OrdinalIgnoreCase))
                mLeaderStyleName += "-Left";
            else if (space.Name.EndsWith("-Right", StringComparison.OrdinalIgnoreCase))
                mLeaderStyleName += "-Right";
            if (forRake)
                mLeaderStyleName += "-Rake";
            mLeaderStyleName += "-" + new Scale(scale).ToString("-");
            IObjectIdWrapper iDMLeaderStyle;
            if (mLeaderStyleDico.Contains(mLeaderStyleName))
            {
                iDMLeaderStyle = mLeaderStyleDico[mLeaderStyleName];
            }
            else
            {
                DrawingSystemVars drawingSystemVars = new DrawingSystemVars(database, "FERR", Extension.AddInProperties.Name, openCloseTransaction);
                Units units = drawingSystemVars.GetUnits();
                double scaledDogleg = scale;
                switch (units)
                {
                    case Units.Millimeters: scaledDogleg = 1 / scaledDogleg; break;
                    case Units.Centimeters: scaledDogleg = 0.1 / scaledDogleg; break;
                    case Units.Meters: scaledDogleg = 0.001 / scaledDogleg; break;
                }
                IMLeaderStyleWrapper mLeaderStyle = database.NewMLeaderStyle();
                mLeaderStyle.ContentType = ContentType.BlockContent;
                mLeaderStyle.BlockId = blockContentId;
                mLeaderStyle.BlockConnectionType = BlockConnectionType.ConnectBase;
                mLeaderStyle.ArrowSize = 2;
                mLeaderStyle.DoglegLength = DOGLEG_LENGTH;
                mLeaderStyle.EnableDogleg = enableDogleg;
                mLeaderStyle.MaxLeaderSegmentsPoints = enableDogleg ? 2 : 3;
                mLeaderStyle.Scale = scaledDogleg;
                if (forRake)
                {
                    IBlockTableWrapper blkTbl = (IBlockTableWrapper)trOrOct.GetObject(database.BlockTableId, OpenMode.ForRead, false);
                    if (!blkTbl.Has("_ClosedBlank"))
                        application.SetSystemVariable("DIMBLK", "_ClosedBlank");
                    mLeaderStyle.ArrowSymbolId = blkTbl["_ClosedBlank"];
                }
                iDMLeaderStyle = mLeaderStyle.PostMLeaderStyleToDb(database, mLeaderStyleName);
                trOrOct.AddNewlyCreatedDBObject(mLeaderStyle, true);
            }
            return iDMLeaderStyle;
        }

        /// <summary>
        /// Crée un filtre acceptant les cotations de Vellara.
        /// </summary>
        /// <returns>Filtre</returns>
        public static SelectionFilter CreateSelectionFilter()
        {
            return new SelectionFilter(new TypedValue[] {
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, "VELLARA"),
                new TypedValue((int)DxfCode.Start, "DIMENSION")
            });
        }

        /// <summary>
        /// Vérifie si l'élément en entrée a bien l'allure attendue par une annotation Vellara.
        /// </summary>
        /// <param name="dbo">The DBO to test.</param>
        /// <returns>Vrai si l'élément est bien une annotation Vellara.</returns>
        /// <remarks>Cette méthode ne vérifie pas si l'élément est marqué comme effacé.</remarks>
        public static bool IsAnnotation(IDBObjectWrapper dbo)
        {
            if (dbo == null)
                throw new ArgumentNullException("dbo");
            TypedValue[] values = dbo.GetXDataForApplication("VELLARA");
            if (values.Length != 4)
                return false;
            if (values[1].TypeCode != (int)DxfCode.ExtendedDataInteger16)
                return false;
            if (values[2].TypeCode != (int)DxfCode.ExtendedDataHandle)
                return false;
            if (values[3].TypeCode != (int)DxfCode.ExtendedDataHandle)
                return false;
            return true;
        }

        /// <summary>
        /// Save current data for FerracAnnotation objects.
        /// </summary>
        public virtual void SaveStateToDrawing()
        {
            supportObject.UpgradeOpen();
            TypedValue[] values =
            {
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, "VELLARA"),
                new TypedValue((int)DxfCode.ExtendedDataInteger16, customObjectType),
                new TypedValue((int)DxfCode.ExtendedDataHandle, barId.Handle),
                new TypedValue((int)DxfCode.ExtendedDataHandle, mLeaderId.Handle)
            };
            supportObject.XData = values;
        }


        protected IObjectIdWrapper barId = ObjectIdWrapper.Null;
        protected IObjectIdWrapper mLeaderId = ObjectIdWrapper.Null;

        /// <summary>
        /// Update IDs with new IDs.
        /// </summary>
        /// <param name="idMapping">Dictionary for old ids matching new ids.</param>
        /// <remarks>
        /// Other object must be updated : the custom entity containing the annotation object.
        /// </remarks>
        public virtual void TranslateId(Dictionary<IObjectIdWrapper, IObjectIdWrapper> idMapping)
        {
            if (idMapping == null)
                throw new ArgumentNullException("idMapping");
            if (idMapping.ContainsKey(barId))
                barId = idMapping[barId];
            if (idMapping.ContainsKey(mLeaderId))
                mLeaderId = idMapping[mLeaderId];
        }
    }
}
