// Part of the AutoCAD stand-in's console host: the LIST command. It prints each entity of the current space
// (type, handle, layer, geometry, attributes, xdata), so that a run of the add-in can be read.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AutoCADHost
{
    internal static class EntityLister
    {
        /// <summary>
        /// Lists every entity of the current space without asking for a selection, whereas
        /// AutoCAD's LIST lists only the objects the user selects; it also prints xdata, which
        /// AutoCAD's LIST does not show.
        /// </summary>
        internal static void List(Document document)
        {
            var database = document.Database;
            var text = new StringBuilder();
            var count = 0;
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForRead);
                foreach (ObjectId id in space)
                {
                    var entity = (Entity)transaction.GetObject(id, OpenMode.ForRead);
                    text.AppendFormat("\n{0} handle {1} layer \"{2}\"", entity.GetType().Name, entity.Handle, entity.Layer);
                    foreach (var line in Geometry(entity, transaction))
                        text.Append("\n  ").Append(line);
                    var xdata = entity.XData;
                    if (xdata != null)
                        text.Append("\n  xdata ").Append(string.Join(" ", xdata.AsArray().Select(value => "(" + value.TypeCode + " " + Format(value.Value) + ")")));
                    count++;
                }
                transaction.Commit();
            }
            text.AppendFormat("\n{0} entit{1}.", count, count == 1 ? "y" : "ies");
            document.Editor.WriteMessage(text.ToString());
        }

        private static IEnumerable<string> Geometry(Entity entity, Transaction transaction)
        {
            // Entity types with no case here get only their header line, while AutoCAD's LIST
            // describes any entity.
            switch (entity)
            {
                case Line line:
                    yield return "from " + Format(line.StartPoint) + " to " + Format(line.EndPoint);
                    break;
                case Arc arc:
                    // Angles are printed in radians as stored, so a quarter turn reads 1.5708,
                    // where AutoCAD's LIST shows them in the drawing's angle units.
                    yield return "center " + Format(arc.Center) + " radius " + Format(arc.Radius) +
                                 " start angle " + Format(arc.StartAngle) + " end angle " + Format(arc.EndAngle);
                    break;
                case Circle circle:
                    yield return "center " + Format(circle.Center) + " radius " + Format(circle.Radius);
                    break;
                case Polyline polyline:
                    for (var i = 0; i < polyline.NumberOfVertices; i++)
                        yield return "vertex " + Format(polyline.GetPoint2dAt(i)) + " bulge " + Format(polyline.GetBulgeAt(i));
                    yield return polyline.Closed ? "closed" : "open";
                    break;
                case DBText dbText:
                    yield return "text \"" + dbText.TextString + "\" at " + Format(dbText.Position) + " height " + Format(dbText.Height) +
                                 " rotation " + Format(dbText.Rotation);
                    break;
                case MText mText:
                    yield return "text \"" + mText.Contents + "\" at " + Format(mText.Location) + " height " + Format(mText.TextHeight);
                    break;
                case BlockReference reference:
                    yield return "block \"" + reference.Name + "\" at " + Format(reference.Position) + " rotation " + Format(reference.Rotation) +
                                 " scale " + Format(reference.ScaleFactors.X) + "," + Format(reference.ScaleFactors.Y) + "," + Format(reference.ScaleFactors.Z);
                    foreach (ObjectId attributeId in reference.AttributeCollection)
                    {
                        var attribute = (AttributeReference)transaction.GetObject(attributeId, OpenMode.ForRead);
                        yield return "attribute " + attribute.Tag + " = \"" + attribute.TextString + "\"";
                    }
                    break;
                case RotatedDimension dimension:
                    yield return "from " + Format(dimension.XLine1Point) + " to " + Format(dimension.XLine2Point) + " line at " +
                                 Format(dimension.DimLinePoint) + " rotation " + Format(dimension.Rotation) + " text \"" + dimension.DimensionText + "\"";
                    break;
                case MLeader mLeader:
                    foreach (int leaderIndex in mLeader.GetLeaderIndexes())
                    {
                        foreach (int lineIndex in mLeader.GetLeaderLineIndexes(leaderIndex))
                            yield return "leader line from " + Format(mLeader.GetFirstVertex(lineIndex)) + " to " + Format(mLeader.GetLastVertex(lineIndex));
                    }
                    if (mLeader.ContentType == ContentType.BlockContent && !mLeader.BlockContentId.IsNull)
                    {
                        var block = (BlockTableRecord)transaction.GetObject(mLeader.BlockContentId, OpenMode.ForRead);
                        yield return "block \"" + block.Name + "\" at " + Format(mLeader.BlockPosition) + " rotation " + Format(mLeader.BlockRotation);
                        foreach (ObjectId id in block)
                        {
                            if (transaction.GetObject(id, OpenMode.ForRead) is AttributeDefinition definition)
                                yield return "attribute " + definition.Tag + " = \"" + mLeader.GetBlockAttribute(id).TextString + "\"";
                        }
                    }
                    break;
                case Leader leader:
                    for (var i = 0; i < leader.NumVertices; i++)
                        yield return "vertex " + Format(leader.VertexAt(i));
                    break;
            }
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case double number:
                    // Numbers get at most four decimals with trailing zeros dropped (2.50000
                    // prints as 2.5), not the drawing's unit precision that AutoCAD's LIST uses.
                    return number.ToString("0.####", CultureInfo.InvariantCulture);
                case Point3d point:
                    return "(" + Format(point.X) + "," + Format(point.Y) + "," + Format(point.Z) + ")";
                case Point2d point:
                    return "(" + Format(point.X) + "," + Format(point.Y) + ")";
                case null:
                    return "null";
                default:
                    return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
