/*
 * A modal dialog that edits the foreground and background welded meshes of one RebarGridGroup:
 * their type, cover, position and revision. On Load it fills both type lists from a data file and
 * shows either the user's last choices (new group) or the group's stored values. On closing with
 * OK it checks the input and writes it back to the group. It then reserves marks through
 * ReserveNextMark inside one drawing transaction, copies marks between layers where needed, and
 * calls SaveStateToDrawing. The constructor's snapshot of the marks and the type count taken on
 * Load are the state that links opening to closing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Vellara.ProjectServices;
using Vellara.Properties;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.RebarGridServices
{
    public partial class RebarGridForm : Form
    {
        /// <summary>
        /// How many layers had a type other than None when the dialog opened. Load leaves it 0 for
        /// a new group and sets 1 or 2 otherwise. FormClosing compares it with the count at closing
        /// to decide how marks move.
        /// </summary>
        private int initialNumberOfRebarGirdType;

        /// <summary>
        /// Marks captured in the constructor, before any editing, so FormClosing can hand a mark
        /// from one layer to the other when a single mesh changes layer.
        /// </summary>
        private readonly string olderBackgroundMark;

        private readonly string olderForegroundMark;

        private readonly Project project;

        public RebarGridGroup RebarGridGroup { get; }

        /// <summary>
        /// Keeps the caller's group instance; every change made on closing is written to it
        /// directly.
        /// </summary>
        public RebarGridForm(RebarGridGroup rebarGridGroup, Project project)
        {
            InitializeComponent();

            RebarGridGroup = rebarGridGroup;

            olderForegroundMark = rebarGridGroup.ForegroundRebarGrid.Mark;
            olderBackgroundMark = rebarGridGroup.BackgroundRebarGrid.Mark;

            this.project = project;
        }

        /// <summary>
        /// Depth-first: each child's own children are localized before the child itself. Resources
        /// are looked up by control Name, so renaming a control breaks its localization.
        /// </summary>
        private static void ApplyResourceToControl(ComponentResourceManager resources, Control control, CultureInfo culture)
        {
            foreach (Control c in control.Controls)
            {
                ApplyResourceToControl(resources, c, culture);
                resources.ApplyResources(c, c.Name, culture);
            }
        }

        /// <summary>
        /// Cover and revision only mean something for a real mesh, so they are disabled while the
        /// list shows None.
        /// </summary>
        private void cbBackgroundType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enabled = ((ComboBox)sender).Text != Resources.None;

            udBackgroundCovering.Enabled = tbBackgroundRevision.Enabled = enabled;
        }

        private void cbForegroundType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enabled = ((ComboBox)sender).Text != Resources.None;

            udForegroundCovering.Enabled = tbForegroundRevision.Enabled = enabled;
        }

        private void RebarGridForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel leaves the group and the user settings untouched.
            if (DialogResult == DialogResult.Cancel) return;

            // Index 0 is always the None entry, because LoadRebarGridTypes adds it first. The
            // dialog refuses to close until at least one layer has a type.
            if (cbForegroundType.SelectedIndex == 0 &&
                cbBackgroundType.SelectedIndex == 0)
            {
                Extension.Messages.Warning(DrawingStrings.SelectOneTypeRebarGrid);
                e.Cancel = true;
                return;
            }

            //register XData so marks are registered with the drawing
            Extension.XData.RegisterXDataApp();

            //store selected values in settings
            UserSettingsManager.Instance.Settings.LastUsedLowRebarGrid =
                cbBackgroundType.SelectedIndex;
            // The indices are saved before the revision check below, so they persist even if
            // closing is then refused.
            UserSettingsManager.Instance.Settings.LastUsedUpRebarGrid =
                cbForegroundType.SelectedIndex;

            //get current database
            var db = Application.DocumentManager.MdiActiveDocument.Database;

            // Must be computed before the references are overwritten below. A group counts as new
            // only when both marks and both references are empty.
            var isANewRebarGridGroup = string.IsNullOrEmpty(RebarGridGroup.ForegroundRebarGrid.Mark) &&
                                       string.IsNullOrEmpty(RebarGridGroup.BackgroundRebarGrid.Mark) &&
                                       string.IsNullOrEmpty(RebarGridGroup.ForegroundRebarGrid.Reference) &&
                                       string.IsNullOrEmpty(RebarGridGroup.BackgroundRebarGrid.Reference);
            RebarGridGroup.ForegroundRebarGrid.Reference = cbForegroundType.SelectedItem.ToString();
            RebarGridGroup.BackgroundRebarGrid.Reference = cbBackgroundType.SelectedItem.ToString();
            // The up-down shows a percentage and the group stores a fraction, e.g. 3 becomes 0.03.
            // Load multiplies by 100 to reverse this.
            RebarGridGroup.ForegroundRebarGrid.Covering = ((double)udForegroundCovering.Value)/100.0;
            RebarGridGroup.BackgroundRebarGrid.Covering = ((double)udBackgroundCovering.Value)/100.0;
            RebarGridGroup.ForegroundRebarGrid.Position = rbtTypeTop.Checked
                ? RebarGridPositionEnum.Top
                : RebarGridPositionEnum.Front;
            RebarGridGroup.BackgroundRebarGrid.Position = rbtTypeBottom.Checked
                ? RebarGridPositionEnum.Bottom
                : RebarGridPositionEnum.Behind;
            RebarGridGroup.ForegroundRebarGrid.Revision = tbForegroundRevision.Text.Trim();
            RebarGridGroup.BackgroundRebarGrid.Revision = tbBackgroundRevision.Text.Trim();
            // Two identical meshes must share one revision. Both references are cleared and
            // closing is refused, so the user has to confirm again.
            if (RebarGridGroup.HasSameRebarGrids && RebarGridGroup.ForegroundRebarGrid.Revision !=
                RebarGridGroup.BackgroundRebarGrid.Revision)
            {
                Extension.Messages.Warning(DrawingStrings.SameRebarGridWithDifferentRevision);
                RebarGridGroup.ForegroundRebarGrid.Reference =
                    RebarGridGroup.BackgroundRebarGrid.Reference =
                        string.Empty;
                e.Cancel = true;
                return;
            }

            //Invalidate cache because reference may have changed
            RebarGridGroup.InvalidateCache();

            // Marks are reserved inside a transaction that is committed at the end. Without the
            // commit, the reservations would not be kept in the drawing.
            if (isANewRebarGridGroup)
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // Starts from empty marks, so a layer left at None ends with no mark.
                    RebarGridGroup.ForegroundRebarGrid.Mark =
                        RebarGridGroup.BackgroundRebarGrid.Mark = string.Empty;

                    if (RebarGridGroup.ForegroundRebarGrid.Reference != Resources.None)
                    {
                        RebarGridGroup.ForegroundRebarGrid.Mark =
                            RebarGridGroup.ReserveNextMark(tr,
                                RebarGridGroup.ForegroundRebarGrid.Reference);
                    }

                    // Identical meshes share the foreground's mark. Otherwise the background gets
                    // its own reserved mark only when NeedAnotherMark says so.
                    if (RebarGridGroup.HasSameRebarGrids)
                    {
                        RebarGridGroup.BackgroundRebarGrid.Mark =
                            RebarGridGroup.ForegroundRebarGrid.Mark;
                    }
                    else if (RebarGridGroup.NeedAnotherMark)
                    {
                        RebarGridGroup.BackgroundRebarGrid.Mark =
                            RebarGridGroup.ReserveNextMark(tr,
                                RebarGridGroup.BackgroundRebarGrid.Reference);
                    }

                    tr.Commit();
                }
            }
            else
            {
                // Counts the layers that have a type now, to compare with
                // initialNumberOfRebarGirdType. A transition from 0 layers, or from 2 to 1,
                // changes no other mark here. A layer set to None loses its mark (the
                // original marks stay in the older*Mark fields).
                int numberOfRebarGirdType = 0;

                if (cbForegroundType.SelectedItem.ToString() != Resources.None) numberOfRebarGirdType++; else RebarGridGroup.ForegroundRebarGrid.Mark = string.Empty;
                if (cbBackgroundType.SelectedItem.ToString() != Resources.None) numberOfRebarGirdType++; else RebarGridGroup.BackgroundRebarGrid.Mark = string.Empty;

                using (var tr = db.TransactionManager.StartTransaction())
                {
                    switch (initialNumberOfRebarGirdType)
                    {
                        case 1:
                            switch (numberOfRebarGirdType)
                            {
                                // The mesh stayed single but may have changed layer. The layer
                                // that now has a type but no mark takes the other layer's original
                                // mark. Example: it opened with only the background marked "A",
                                // and the user moved the type to the foreground, so the foreground
                                // receives "A".
                                case 1:
                                    if (cbForegroundType.SelectedItem.ToString() != Resources.None && string.IsNullOrEmpty(RebarGridGroup.ForegroundRebarGrid.Mark))
                                    {
                                        RebarGridGroup.ForegroundRebarGrid.Mark =
                                            olderBackgroundMark;
                                    }

                                    if (cbBackgroundType.SelectedItem.ToString() != Resources.None && string.IsNullOrEmpty(RebarGridGroup.BackgroundRebarGrid.Mark))
                                    {
                                        RebarGridGroup.BackgroundRebarGrid.Mark = olderForegroundMark;
                                    }

                                    break;
                                // A second layer was added. An empty foreground mark means the
                                // foreground is the new layer. In that case the foreground gets a
                                // new mark, or shares the background's when no other mark is
                                // needed. Otherwise the background is treated the same way.
                                case 2:
                                    if (string.IsNullOrEmpty(RebarGridGroup.ForegroundRebarGrid.Mark))
                                    {
                                        RebarGridGroup.ForegroundRebarGrid.Mark =
                                            RebarGridGroup.NeedAnotherMark
                                                ? RebarGridGroup.ReserveNextMark(tr,
                                                    RebarGridGroup
                                                        .ForegroundRebarGrid
                                                        .Reference)
                                                : RebarGridGroup
                                                    .BackgroundRebarGrid.Mark;
                                    }
                                    else
                                    {
                                        RebarGridGroup.BackgroundRebarGrid.Mark =
                                            RebarGridGroup.NeedAnotherMark
                                                ? RebarGridGroup.ReserveNextMark(tr,
                                                    RebarGridGroup
                                                        .BackgroundRebarGrid
                                                        .Reference)
                                                : RebarGridGroup
                                                    .ForegroundRebarGrid
                                                    .Mark;
                                    }
                                    break;
                            }
                            break;
                        // Going from two layers to one keeps the remaining marks as they are.
                        case 2:
                            if (numberOfRebarGirdType == 1) break;
                            else if (numberOfRebarGirdType == 2)
                            {
                                // Identical meshes take whichever mark is set, preferring the
                                // foreground's. Different meshes that still share one mark get a
                                // fresh mark for the background.
                                if (RebarGridGroup.HasSameRebarGrids)
                                {
                                    if (!string.IsNullOrEmpty(RebarGridGroup.ForegroundRebarGrid.Mark))
                                    {
                                        RebarGridGroup.BackgroundRebarGrid.Mark =
                                        RebarGridGroup.ForegroundRebarGrid.Mark;
                                    }
                                    else
                                    {
                                        RebarGridGroup.ForegroundRebarGrid.Mark =
                                        RebarGridGroup.BackgroundRebarGrid.Mark;
                                    }
                                }
                                else if (RebarGridGroup.ForegroundRebarGrid.Mark == RebarGridGroup.BackgroundRebarGrid.Mark)
                                {
                                    RebarGridGroup.BackgroundRebarGrid.Mark =
                                    RebarGridGroup.ReserveNextMark(tr, RebarGridGroup.BackgroundRebarGrid.Reference);
                                }
                            }
                            break;
                    }

                    tr.Commit();
                }
            }

            // Reached only on an accepted close, after every mark decision, so the drawing gets
            // the final state.
            RebarGridGroup.SaveStateToDrawing();
        }

        private void RebarGridForm_Load(object sender, EventArgs e)
        {
            // Must run first: SelectedIndex and SelectedItem below need the list items to exist
            // already.
            LoadRebarGridTypes();

            // No marks means a new group, so the last-used types and the project's default cover
            // are preselected.
            if (string.IsNullOrEmpty(RebarGridGroup.ForegroundRebarGrid.Mark) &&
                string.IsNullOrEmpty(RebarGridGroup.BackgroundRebarGrid.Mark))
            {
                cbForegroundType.SelectedIndex = UserSettingsManager.Instance.Settings.LastUsedUpRebarGrid;
                cbBackgroundType.SelectedIndex = UserSettingsManager.Instance.Settings.LastUsedLowRebarGrid;
                initialNumberOfRebarGirdType = 0;

                udForegroundCovering.Value =
                    udBackgroundCovering.Value =
                        (decimal)project.RebarGridCoveringDefaultValue;
            }
            else
            {
                // Selection is matched on the stored reference text. Each layer whose reference is
                // not None adds 1 to the initial count.
                cbForegroundType.SelectedItem = RebarGridGroup.ForegroundRebarGrid.Reference;
                if (RebarGridGroup.ForegroundRebarGrid.Reference != Resources.None) initialNumberOfRebarGirdType++;
                cbBackgroundType.SelectedItem = RebarGridGroup.BackgroundRebarGrid.Reference;
                if (RebarGridGroup.BackgroundRebarGrid.Reference != Resources.None) initialNumberOfRebarGirdType++;

                udForegroundCovering.Value = 100 *
                                                    (decimal)
                                                        RebarGridGroup
                                                            .ForegroundRebarGrid
                                                            .Covering;
                udBackgroundCovering.Value = 100 *
                                                    (decimal)
                                                        RebarGridGroup
                                                            .BackgroundRebarGrid
                                                            .Covering;

                // Position is tested as a bit flag. Any value without the Top bit shows as Front,
                // and any value without the Bottom bit shows as Behind.
                if ((RebarGridGroup.ForegroundRebarGrid.Position & RebarGridPositionEnum.Top) !=
                    RebarGridPositionEnum.Top)
                {
                    rbtTypeFront.Checked = true;
                }
                else
                {
                    rbtTypeTop.Checked = true;
                }

                if ((RebarGridGroup.BackgroundRebarGrid.Position & RebarGridPositionEnum.Bottom) !=
                    RebarGridPositionEnum.Bottom)
                {
                    rbtTypeBehind.Checked = true;
                }
                else
                {
                    rbtTypeBottom.Checked = true;
                }

                // Identical meshes show the foreground's revision in both boxes. This keeps the
                // revision check on closing from failing for them.
                if (RebarGridGroup.HasSameRebarGrids)
                {
                    RebarGridGroup.BackgroundRebarGrid.Revision =
                        RebarGridGroup.ForegroundRebarGrid.Revision;
                }

                tbForegroundRevision.Text = RebarGridGroup.ForegroundRebarGrid.Revision;
                tbBackgroundRevision.Text = RebarGridGroup.BackgroundRebarGrid.Revision;
            }
        }

        /// <summary>
        /// Picks the type list file from the drawing's designation setting and throws for any other
        /// setting. Both lists get the same entries, with None at index 0.
        /// </summary>
        private void LoadRebarGridTypes()
        {
            DatabaseWrapper databaseWrapper = new DatabaseWrapper(Application.DocumentManager.MdiActiveDocument.Database);

            var xDataSystemVars = new DrawingSystemVars(
                    databaseWrapper,
                    "FERR",
                    "VELLARA",
                    null);

            string filePath;
            var rebarGridDesignationType = xDataSystemVars.GetRebarGridDesignationType();

            switch (rebarGridDesignationType)
            {
                case RebarGridDesignationTypes.Classic:
                    filePath = "RebarGrids.txt";
                    break;
                case RebarGridDesignationTypes.Adets:
                    filePath = "RebarGrids_ADETS.txt";
                    break;
                default:
                    throw new NotSupportedException($"Type de désignation de treillis non supporté: {rebarGridDesignationType}.");
            }

            var types = File.ReadAllLines(Path.Combine(Extension.AddInProperties.DataDirectory, filePath));

            cbBackgroundType.Items.Add(Resources.None);
            cbBackgroundType.Items.AddRange(types);

            cbForegroundType.Items.Add(Resources.None);
            cbForegroundType.Items.AddRange(types);
        }

        /// <summary>
        /// Re-applies localized resources to every control and then to the form itself, which uses
        /// the "$this" key, for the given culture.
        /// </summary>
        public void SetCulture(CultureInfo culture)
        {
            var resources = new ComponentResourceManager(GetType());

            ApplyResourceToControl(resources, this, culture);

            resources.ApplyResources(this, "$this", culture);
        }
    }
}
