namespace Vellara.RebarGridServices
{
    /// <summary>
    /// One rebar grid (welded mesh) of a rebar grid group: the foreground or the background one.
    /// </summary>
    public class RebarGrid
    {
        /// <summary>
        /// Gets or sets the mark (A, B, ...).
        /// </summary>
        public string Mark { get; set; }

        /// <summary>
        /// Gets or sets the type of the grid, as listed in the data file, or <see cref="Properties.Resources.None"/>.
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Gets or sets the net area, in m².
        /// </summary>
        public double NetArea { get; set; }

        /// <summary>
        /// Gets or sets the covering (overlap), as a fraction of the net area.
        /// </summary>
        public double Covering { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public RebarGridPositionEnum Position { get; set; }

        /// <summary>
        /// Gets or sets the revision.
        /// </summary>
        public string Revision { get; set; }

        /// <summary>
        /// Gets the position in words (supérieur, inférieur, avant, arrière).
        /// </summary>
        public string ShortDescription
        {
            get
            {
                switch (this.Position)
                {
                    case RebarGridPositionEnum.Top:
                        return DrawingStrings.UpperRebarGrid;
                    case RebarGridPositionEnum.Bottom:
                        return DrawingStrings.LowerRebarGrid;
                    case RebarGridPositionEnum.Front:
                        return DrawingStrings.FrontRebarGrid;
                    case RebarGridPositionEnum.Behind:
                        return DrawingStrings.BackRebarGrid;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the title of the grid, e.g. "Treillis supérieur ST 25 C".
        /// </summary>
        public string Description
        {
            get
            {
                return string.Format(
                    DrawingStrings.RebarGridTitleBlockDescription,
                    DrawingStrings.RebarGrid,
                    this.ShortDescription,
                    this.Reference).UpperCaseFirstLetter();
            }
        }
    }
}
