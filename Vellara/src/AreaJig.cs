using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using System;
using System.Collections.Generic;

namespace Vellara
{
    /// <summary>
    /// An EntityJig to draw a polyline contour
    /// </summary>
    public class AreaJig : EntityJig
    {
        private readonly Plane plane;
        private readonly Point3dCollection points;

        private Point3d point;

        /// <summary>
        /// Retourne la liste des points de la jig.
        /// </summary>
        public Point3dCollection PointCollection
        {
            get
            {
                return points;
            }
        }

        /// <summary>
        /// Gets a reference to the object being dragged.
        /// </summary>
        public Polyline Polyline
        {
            get
            {
                return (Polyline)Entity;
            }
        }

        /// <summary>
        /// Construit un objet en lien avec une boîte de dialogue pour
        /// créer un contour de surface dans un dessin.
        /// </summary>
        /// <param name="closed">Indique si la boucle est fermée (vrai) ou non(faux).</param>
        /// <param name="ucs">Matrice d'alignement pour réaliser un plan pour les calculs de points.
        /// La normale ne doit pas être modifiée.
        /// On se sert de cette matrice pour convertir les points 3d en 2d. On utilise un plan pour
        /// que le tracé ne soit pas dépendant de coordonnées ou altitudes identifiants.</param>
        public AreaJig(bool closed, Matrix3d ucs)
            : base(new Polyline())
        {
            points = new Point3dCollection();
            segmentList = new List<LineSegment2d>();

            Point3d origin = new Point3d(0, 0, 0);
            Vector3d normal = new Vector3d(0, 0, 1);
            normal = normal.TransformBy(ucs);
            plane = new Plane(origin, normal);

            using (Transaction tr =
                Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                Polyline pline = (Polyline)Entity;
                pline.SetDatabaseDefaults();
                pline.Normal = normal;
                pline.AddVertexAt(0, Point2d.Origin, 0, 0, 0);
                Polyline.Closed = closed;

                tr.Commit();
            }
        }
        /// <summary>
        /// Samples the points given by the user
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions();
            jigOpts.Message = points.Count == 0 ? "\nPremier point: " : "\nPoint suivant: ";
            jigOpts.UserInputControls = UserInputControls.NullResponseAccepted;
            if (points.Count > 0)
            {
                jigOpts.UserInputControls |= UserInputControls.GovernedByOrthoMode;
                jigOpts.BasePoint = points[points.Count - 1];
                jigOpts.UseBasePoint = true;
            }
            PromptPointResult ppr = prompts.AcquirePoint(jigOpts);
            if (ppr.Value.IsEqualTo(point))
                return SamplerStatus.NoChange;
            else
            {
                point = ppr.Value;
                return SamplerStatus.OK;
            }
        }

        public PromptResult GetUserInput()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            short dragitemwaited = (short)Application.GetSystemVariable("DRAGP1");
            PromptPointResult res;

            // to gain more jigginess we can set curve sample points
            // to a higher value
            try
            {
                double waited = dragitemwaited * 1.5;
                Application.SetSystemVariable("DRAGP1", (short)Math.Min(waited, Int16.MaxValue));
                do
                {
                    Utils.SetFocusToDwgView();
                    res = (PromptPointResult)ed.Drag(this);
                    switch (res.Status)
                    {
                        case PromptStatus.None:
                        case PromptStatus.Cancel:
                            RemoveLastVertex();
                            break;
                        case PromptStatus.OK:
                            AddLatestVertex();
                            break;
                        default:
                            break;
                    }
                }
                while (res.Status == PromptStatus.OK);
            }
            finally
            {
                // reset the DRAGP1 variable to its original value
                Application.SetSystemVariable("DRAGP1", dragitemwaited);
            }
            return res;
        }
        /// <summary>
        /// Updates the geometry according to the mouse movement
        /// </summary>
        protected override bool Update()
        {
            Polyline.SetPointAt(Polyline.NumberOfVertices - 1, point.Convert2d(plane));
            return Polyline.NumberOfVertices > 1;
        }

        /// <summary>
        /// Liste des segments du contour pour tests.
        /// </summary>
        private readonly List<LineSegment2d> segmentList;
        /// <summary>
        /// Vérifie si le segment se coupe avec d'autres.
        /// </summary>
        /// <param name="lastPoint">Point tracé avec la souris.</param>
        /// <returns>Vrai si le segment s'intersecte avec les autres segments de la liste.</returns>
        private bool CutSegment(Point2d lastPoint)
        {
            if (Polyline.NumberOfVertices < 2)
                return false;
            LineSegment2d lastSegment = new LineSegment2d(points[points.Count - 1].Convert2d(plane), lastPoint);
            foreach (LineSegment2d segment in segmentList)
            {
                if (segment != segmentList[segmentList.Count - 1]) // On oublie le dernier segment
                {
                    Point2d[] iPoints = lastSegment.IntersectWith(segment, Tolerance.Global);
                    if (iPoints != null)
                        return true;
                }
            }
            LineSegment2d newSegment = Polyline.GetLineSegment2dAt(Polyline.NumberOfVertices - 2);
            segmentList.Add(newSegment);
            return false;
        }

        /// <summary>
        /// Ajoute un vertex latest
        /// </summary>
        public void AddLatestVertex()
        {
            if (CutSegment(point.Convert2d(plane)))
            {
                Application.ShowAlertDialog("Le contour ne doit pas se couper, veuillez saisir un autre point.");
                return;
            }
            points.Add(point);
            Polyline.AddVertexAt(Polyline.NumberOfVertices, new Point2d(0, 0), 0, 0, 0);
        }

        /// <summary>
        /// Supprime le dernier vertex
        /// </summary>
        public void RemoveLastVertex()
        {
            if (Polyline.NumberOfVertices > 1)
            {
                Polyline.RemoveVertexAt(points.Count);
            }
        }
    }
}
