using Autodesk.AutoCAD.ApplicationServices;
using Vellara.Exceptions;
using Vellara.Wrappers.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Vellara.MarkBlockServices;
using System;

namespace Vellara.DistributionDimServices
{
    /// <summary>
    /// This class encasuplates the dim jig formerly written for mark block. The class is used
    /// enable automation testing since x classes. By Using the IDimJig interface the class can be replaced with a mock.
    /// </summary>
    class DimJig : EntityJig, IDimJig
    {
        public double Diameter { get; set; }
        public double Distribution { get; set; }
        public DistributionDimTextFormatEnum DistributionDimTextFormat { get; set; }
        public string Mark { get; set; }
        public MarkType MarkType { get; set; }

        public DimJig(RotatedDimension dim) : base(dim)
        {
            if (dim == null)
                throw new ArgumentNullException(nameof(dim));

            dimLinePoint = dim.DimLinePoint;
            xLine1Point = dim.XLine1Point;
            xLine2Point = dim.XLine2Point;
        }

        public IPromptResultWrapper GetUserInput()
        {
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
                throw new NullMemberException(nameof(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument));

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // Controls the sensitivity of the display update. This has to be dynamically set at each 
            // command invocation.
            short dragps1 = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DRAGP1");

            PromptResult res;
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("DRAGP1", (short)(dragps1 * 1.5));
                res = ed.Drag(this);
            }
            finally
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("DRAGP1", dragps1);
            }

            return new PromptResultWrapper(res);
        }

        #region Jig functions

        protected override bool Update()
        {
            var dim = new RotatedDimensionWrapper((RotatedDimension)this.Entity);

            // Dimension line rotated?
            if (Math.Abs(dim.XLine1Point.Y - dim.XLine2Point.Y) < Tolerance.Global.EqualPoint)
                dim.Rotation = 0;
            else if (Math.Abs(dim.XLine1Point.X - dim.XLine2Point.X) < Tolerance.Global.EqualPoint)
                dim.Rotation = Math.PI / 2;
            else
            {
                // Dimension line is not horizontal or vertical. We have to set the rotation and therefor
                // check in which orientation it is 
                double minX = Math.Min(dim.XLine1Point.X, dim.XLine2Point.X);
                double maxX = Math.Max(dim.XLine1Point.X, dim.XLine2Point.X);
                double minY = Math.Min(dim.XLine1Point.Y, dim.XLine2Point.Y);
                double maxY = Math.Max(dim.XLine1Point.Y, dim.XLine2Point.Y);

                if (Math.Abs(dim.Rotation) < Tolerance.Global.EqualPoint)
                {
                    // linear dimension rotation is still at 0 degrees
                    if ((minX > dimLinePoint.X || maxX < dimLinePoint.X) &&
                            (dimLinePoint.Y >= minY && dimLinePoint.Y <= maxY))
                    {
                        // Dim rotation is wrong
                        dim.Rotation = Math.PI / 2;
                    }
                }
                else
                {
                    // the linear dimension rotation has been changed already to 90 degrees.
                    if ((minY > dimLinePoint.Y || maxY < dimLinePoint.Y) &&
                            (dimLinePoint.X >= minX && dimLinePoint.X <= maxX))
                    {
                        // Dim rotation is wrong
                        dim.Rotation = 0;
                    }
                }
            }

            Vector3d originalVector = xLine1Point.GetVectorTo(xLine2Point);

            // Calculate scale
            Vector3d vecScaled1, vecScaled2;
            if (Math.Abs(dim.Rotation) < Tolerance.Global.EqualPoint)
            {
                vecScaled1 = new Vector3d(Math.Sign(originalVector.X) * DefaultsPaletteSet.PaletteControl.DimCoating1, 0, 0);
                vecScaled2 = new Vector3d(Math.Sign(originalVector.X) * -DefaultsPaletteSet.PaletteControl.DimCoating2, 0, 0);
            }
            else
            {
                vecScaled1 = new Vector3d(0, Math.Sign(originalVector.Y) * DefaultsPaletteSet.PaletteControl.DimCoating1, 0);
                vecScaled2 = new Vector3d(0, Math.Sign(originalVector.Y) * -DefaultsPaletteSet.PaletteControl.DimCoating2, 0);
            }

            dim.XLine1Point = xLine1Point.Add(vecScaled1);
            dim.XLine2Point = xLine2Point.Add(vecScaled2);

            // Dimension line should have in any case the same dimension line than the original dimension.
            dim.DimLinePoint = dimLinePoint;

            dim.DimensionText = DistributionDimension.GetDimText(DistributionDimTextFormat, Mark, 
                Distribution, DistributionDimension.CalculateNumberOfBarsFromMeasurement(dim, Distribution), 
                Diameter, MarkType, "");

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions("\n" + DrawingStrings.CotationPosition);

            PromptPointResult res = prompts.AcquirePoint(jigOpts);

            if (res.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                if (dimLinePoint.Equals(res.Value))
                {
                    return SamplerStatus.NoChange;
                }
                else
                {
                    dimLinePoint = res.Value;
                    return SamplerStatus.OK;
                }
            }

            return SamplerStatus.Cancel;
        }

        private Point3d dimLinePoint;
        private Point3d xLine1Point;
        private Point3d xLine2Point;
        #endregion
    }
}
