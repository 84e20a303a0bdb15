using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Vellara.DistributionDimServices;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;

namespace Vellara
{
    /// <summary>
    /// Layers, styles, registered application and entities that the commands create in a drawing. Each works
    /// in the given OpenClose transaction, otherwise in the top transaction of the drawing.
    /// </summary>
    public static class DatabaseExtensions
    {
        /// <summary>
        /// Returns the layer of that name, created with that colour if the drawing has none. An existing layer
        /// keeps its colour.
        /// </summary>
        public static IObjectIdWrapper GetOrCreateLayer(this IDatabaseWrapper database, string name, Color color = null, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            return GetOrCreateLayer(database, name, color, null, openCloseTransaction);
        }

        /// <summary>
        /// Returns the layer of the specification's name, created with its colour and line type if the drawing
        /// has none.
        /// </summary>
        public static IObjectIdWrapper GetOrCreateLayer(this IDatabaseWrapper database, LayerSpecification layerSpecification, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (layerSpecification == null)
                throw new ArgumentNullException(nameof(layerSpecification));

            Color color = layerSpecification.Color == null ? null : ColorUtils.SerializableColorToAcadColor(layerSpecification.Color);
            return GetOrCreateLayer(database, layerSpecification.Name, color, layerSpecification.LineType, openCloseTransaction);
        }

        private static IObjectIdWrapper GetOrCreateLayer(IDatabaseWrapper database, string name, Color color, string lineType, IOpenCloseTransactionWrapper openCloseTransaction)
        {
            if (database == null)
                throw new ArgumentNullException(nameof(database));
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Le nom du calque est vide.", nameof(name));

            ITransactionWrapper trOrOct = GetTransaction(database, openCloseTransaction);
            ILayerTableWrapper layerTable = (ILayerTableWrapper)trOrOct.GetObject(database.LayerTableId, OpenMode.ForRead);
            if (layerTable.Has(name))
                return layerTable[name];

            ILayerTableRecordWrapper layer = database.NewLayerTableRecord();
            layer.Name = name;
            if (color != null)
                layer.Color = color;
            if (!string.IsNullOrEmpty(lineType))
            {
                ILinetypeTableWrapper linetypeTable = (ILinetypeTableWrapper)trOrOct.GetObject(database.LinetypeTableId, OpenMode.ForRead);
                if (!linetypeTable.Has(lineType))
                    database.LoadLineTypeFile(lineType, "acad.lin");
                layer.LinetypeObjectId = linetypeTable[lineType];
            }

            layerTable.UpgradeOpen();
            IObjectIdWrapper layerId = layerTable.Add(layer);
            trOrOct.AddNewlyCreatedDBObject(layer, true);
            return layerId;
        }

        /// <summary>
        /// Registers the application name of Vellara's extended data in the drawing, if not done yet.
        /// </summary>
        public static void RegisterXDataApp(this IDatabaseWrapper database, IOpenCloseTransactionWrapper openCloseTransaction = null)
        {
            if (database == null)
                throw new ArgumentNullException(nameof(database));

            ITransactionWrapper trOrOct = GetTransaction(database, openCloseTransaction);
            IRegAppTableWrapper regAppTable = (IRegAppTableWrapper)trOrOct.GetObject(database.RegAppTableId, OpenMode.ForRead);
            if (!regAppTable.Has(XData.APP_NAME))
            {
                regAppTable.UpgradeOpen();
                var regAppTableRecord = new RegAppTableRecord { Name = XData.APP_NAME };
                regAppTable.Add(regAppTableRecord);
                trOrOct.AddNewlyCreatedDBObject(regAppTableRecord);
            }
        }

        /// <summary>
        /// Returns the text style of that name, created with that font and width factor if the drawing has none.
        /// </summary>
        public static IObjectIdWrapper CreateTextStyleIfNotExists(this IDatabaseWrapper database, IApplicationWrapper application, string styleName, string fontFileName, double xScale)
        {
            if (database == null)
                throw new ArgumentNullException(nameof(database));
            if (application == null)
                throw new ArgumentNullException(nameof(application));

            ITransactionWrapper tr = GetTransaction(database, null);
            ITextStyleTableWrapper textStyleTable = (ITextStyleTableWrapper)tr.GetObject(database.TextStyleTableId, OpenMode.ForRead);
            if (textStyleTable.Has(styleName))
                return textStyleTable[styleName];

            ITextStyleTableRecordWrapper textStyle = database.NewTextStyleTableRecord();
            textStyle.Name = styleName;
            textStyle.FileName = fontFileName;
            textStyle.XScale = xScale;
            textStyleTable.UpgradeOpen();
            IObjectIdWrapper textStyleId = textStyleTable.Add(textStyle);
            tr.AddNewlyCreatedDBObject(textStyle, true);
            return textStyleId;
        }

        /// <summary>
        /// Returns the dimension style of the distribution dimensions for that main scale and step (named by
        /// <see cref="DistributionDimStyleName"/>), created if the drawing has none, and sets its sizes: text,
        /// arrows and gaps in millimetres on paper at the main scale, lengths measured as drawn.
        /// </summary>
        public static IObjectIdWrapper CreateOrUpdateDimStyle(this IDatabaseWrapper database, IApplicationWrapper application, double mainScale, double step)
        {
            if (database == null)
                throw new ArgumentNullException(nameof(database));
            if (application == null)
                throw new ArgumentNullException(nameof(application));

            ITransactionWrapper tr = GetTransaction(database, null);
            string name = DistributionDimStyleName.Create(mainScale, step);
            IDimStyleTableWrapper dimStyleTable = (IDimStyleTableWrapper)tr.GetObject(database.DimStyleTableId, OpenMode.ForRead);
            IDimStyleTableRecordWrapper dimStyle;
            IObjectIdWrapper dimStyleId;
            if (dimStyleTable.Has(name))
            {
                dimStyleId = dimStyleTable[name];
                dimStyle = (IDimStyleTableRecordWrapper)tr.GetObject(dimStyleId, OpenMode.ForWrite);
            }
            else
            {
                dimStyle = database.NewDimStyleTableRecord();
                dimStyle.Name = name;
                dimStyleTable.UpgradeOpen();
                dimStyleId = dimStyleTable.Add(dimStyle);
                tr.AddNewlyCreatedDBObject(dimStyle, true);
            }

            dimStyle.Dimscale = UnitDrawingConverter.ConvertToDrawingUnit(database, 1, Units.Millimeters) / mainScale;
            dimStyle.Dimlfac = 1;
            dimStyle.Dimtxt = 2.5;
            dimStyle.Dimasz = 2.5;
            dimStyle.Dimgap = 1;
            dimStyle.Dimtad = 1;
            dimStyle.Dimtih = false;
            dimStyle.Dimtoh = false;
            dimStyle.Dimdec = 0;
            dimStyle.Dimrnd = 0;
            return dimStyleId;
        }

        /// <summary>
        /// Creates a circle of 1 mm on paper at the palette's main scale, in the current space.
        /// </summary>
        public static ICircleWrapper CreateCircle(this IDatabaseWrapper database, Point3d center)
        {
            if (database == null)
                throw new ArgumentNullException(nameof(database));

            double radius = UnitDrawingConverter.ConvertToDrawingUnit(database, 1, Units.Millimeters) / DefaultsPaletteSet.PaletteControl.MainScale.Value;
            ICircleWrapper circle = database.NewCircle(center, Vector3d.ZAxis, radius);
            circle.SetDatabaseDefaults();
            database.AddEntityToCurrentSpaceAndTransaction(circle);
            return circle;
        }

        /// <summary>
        /// Adds an entity to the current space and to the top transaction.
        /// </summary>
        public static IObjectIdWrapper AddEntityToCurrentSpaceAndTransaction(this IDatabaseWrapper database, IEntityWrapper entity)
        {
            if (database == null)
                throw new ArgumentNullException(nameof(database));
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            ITransactionWrapper tr = GetTransaction(database, null);
            IBlockTableRecordWrapper space = (IBlockTableRecordWrapper)tr.GetObject(database.CurrentSpaceId, OpenMode.ForWrite);
            IObjectIdWrapper id = space.AppendEntity(entity);
            tr.AddNewlyCreatedDBObject(entity, true);
            return id;
        }

        public static Circle CreateCircle(this Database database, Point3d center)
        {
            return ((CircleWrapper)new DatabaseWrapper(database).CreateCircle(center)).Circle;
        }

        /// <summary>
        /// Creates a leader from the entity's point nearest to the location (the arrow) to the location, in the
        /// current space.
        /// </summary>
        public static Leader CreateLeader(this Database database, Point3d location, Entity entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            IDatabaseWrapper databaseWrapper = new DatabaseWrapper(database);
            ILeaderWrapper leader = databaseWrapper.NewLeader();
            leader.SetDatabaseDefaults();
            leader.AppendVertex(entity.GetNearestPoint(location));
            leader.AppendVertex(location);
            databaseWrapper.AddEntityToCurrentSpaceAndTransaction(leader);
            return ((LeaderWrapper)leader).Leader;
        }

        public static ObjectId CreateOrUpdateDimStyle(this Database database, double mainScale, double step)
        {
            return ((ObjectIdWrapper)new DatabaseWrapper(database).CreateOrUpdateDimStyle(ApplicationWrapper.Instance, mainScale, step)).Id;
        }

        private static ITransactionWrapper GetTransaction(IDatabaseWrapper database, IOpenCloseTransactionWrapper openCloseTransaction)
        {
            ITransactionWrapper trOrOct = openCloseTransaction ?? database.TransactionManager.TopTransaction;
            if (trOrOct == null)
                throw new NullVariableException("trOrOct");
            return trOrOct;
        }
    }
}
