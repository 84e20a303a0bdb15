/*
 * Lets the user edit a MarkBlock that is passed in at construction. Load fills the diameter and
 * remark lists from the user settings, then copies the block's values into the controls. On
 * Activated the number field is focused. When the dialog closes with OK, FormClosing checks the
 * number and the scale, then writes every field back to the block. Cancelling the close keeps the
 * dialog open. The bar count control is disabled while the block has a distribution dimension or a
 * bar-seen-from-end annotation.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Vellara.BarSeenFromEndServices;
using Vellara.DistributionDimServices;
using Vellara.DrawingPropertiesServices;
using Vellara.Exceptions;

namespace Vellara.MarkBlockServices
{
   public partial class MarkBlockForm : Form
   {
      #region Fields

      /// <summary>
      /// Block being edited; it may be null, in which case Load and FormClosing skip all copying,
      /// but DisableBarCountTextBoxIfAutomatic throws.
      /// </summary>
      private readonly MarkBlock markBlock;

      #endregion

      #region Constructor

      public MarkBlockForm(MarkBlock markBlock)
      {
         InitializeComponent();

         this.markBlock = markBlock;
      }
      #endregion

      #region Event handlers

      /// <summary>
      /// The revision box is editable only while the checkbox is checked, and the designer starts
      /// it checked.
      /// </summary>
      private void cbIncRev_CheckedChanged(object sender, EventArgs e)
      {
         if (this.tbRevision != null && this.cbIncRev != null)
         {
            this.tbRevision.Enabled = this.cbIncRev.Checked;
         }
      }

      /// <summary>
      /// Activated fires every time the form regains focus, so the number text is reselected each
      /// time.
      /// </summary>
      private void MarkForm_Activated(object sender, EventArgs e)
      {
         this.tbNumber?.Focus();
         this.tbNumber?.SelectAll();
      }

      /// <summary>
      /// Runs on every close, but only an OK close is checked; all checks happen before any write,
      /// so a rejected close leaves the block untouched.
      /// </summary>
      private void MarkForm_FormClosing(object sender, FormClosingEventArgs e)
      {
         if (this.DialogResult != DialogResult.OK)
            return;

         // vérification des valeurs saisies
         if (string.IsNullOrEmpty(this.tbNumber?.Text))
         {
            Extension.Messages.Warning(DrawingStrings.NoEmptyNumber);
            e.Cancel = true;
            return;
         }

         // A number that MarkBlock.IsAvailable reports as taken for this block's support entity is
         // refused.
         if (this.markBlock != null && !MarkBlock.IsAvailable(this.tbNumber.Text, this.markBlock.SupportEntity.Id))
         {
            Extension.Messages.Warning(DrawingStrings.MarkIsAlreadyUsed);
            e.Cancel = true;
            return;
         }

         if (string.IsNullOrEmpty(this.cbScale?.Text))
         {
            Extension.Messages.Warning(DrawingStrings.NoEmptyScale);
            e.Cancel = true;
            return;
         }

         // Only the invalid-scale case also moves focus back to the scale box.
         if (!Vellara.Scale.Validate(this.cbScale.Text))
         {
            Extension.Messages.Error(DrawingStrings.WrongScale);
            this.cbScale.Select();
            e.Cancel = true;
            return;
         }

         // Without a block the input is still checked, but nothing is written.
         if (this.markBlock == null)
            return;

         if (this.tbBarsGroup != null)
            this.markBlock.Group = this.tbBarsGroup.Text;

         this.markBlock.Mark = this.tbNumber.Text;
         if (this.nudBarItemCount != null)
            this.markBlock.NumberOfItems = (int) this.nudBarItemCount.Value;
         if (this.nudBarCount != null)
            this.markBlock.NumberOfBars = (int) this.nudBarCount.Value;
         if (this.cbDiameter != null && this.cbDiameter.SelectedItem != null)
            this.markBlock.Diameter = double.Parse(this.cbDiameter.SelectedItem.ToString(), CultureInfo.InvariantCulture);
         if (this.nudHorizontalDistribution != null)
            this.markBlock.HorizontalDistribution = (double) this.nudHorizontalDistribution.Value;
         // When the checkbox is unchecked, the block keeps its previous revision.
         if (this.cbIncRev != null && this.cbIncRev.Checked && this.tbRevision != null)
            this.markBlock.Revision = this.tbRevision.Text;
         // Parse runs only after Validate accepted the same text above.
         this.markBlock.Scale = new Vellara.Scale(Vellara.Scale.Parse(this.cbScale.Text));
         if (this.cbRemarks != null)
            this.markBlock.Remark = this.cbRemarks.Text;
      }

      private void MarkForm_Load(object sender, EventArgs e)
      {
         WinFormUtils.SwitchToGdiForTextRendering(this.Controls);

         // diamètres
         if (this.cbDiameter != null)
         {
            this.cbDiameter.BeginUpdate();
            try
            {
               // BeginUpdate/EndUpdate in try/finally keeps the list from repainting for each
               // added item and always re-enables drawing.
               foreach (var diameter in UserSettingsManager.Instance.Settings.Diameters)
               {
                  this.cbDiameter.Items.Add(diameter.ToString(CultureInfo.InvariantCulture));
               }
               // Matching uses the same invariant string, e.g. 12 gives "12"; a diameter absent
               // from the settings gives index -1, so nothing is selected.
               if (this.markBlock != null)
                  this.cbDiameter.SelectedIndex =
                     this.cbDiameter.Items.IndexOf(this.markBlock.Diameter.ToString(CultureInfo.InvariantCulture));
            }
            finally
            {
               this.cbDiameter.EndUpdate();
            }
         }

         // remarques
         if (this.cbRemarks != null)
         {
            this.cbRemarks.BeginUpdate();
            try
            {
               foreach (var remark in UserSettingsManager.Instance.Settings.Remarks)
               {
                  this.cbRemarks.Items.Add(remark);
               }
               if (this.markBlock != null)
                  this.cbRemarks.Text = this.markBlock.Remark;
            }
            finally
            {
               this.cbRemarks.EndUpdate();
            }
         }

         if (this.markBlock != null)
         {
            if (this.tbBarsGroup != null)
               this.tbBarsGroup.Text = this.markBlock.Group;
            if (this.tbNumber != null)
               this.tbNumber.Text = this.markBlock.Mark;
            if (this.nudBarItemCount != null)
               this.nudBarItemCount.Value = this.markBlock.NumberOfItems;
         }
         // Runs before the bar count value is set and throws NullMemberException when the count
         // control exists but no block was given.
         this.DisableBarCountTextBoxIfAutomatic();
         if (this.markBlock != null)
         {
            if (this.nudBarCount != null)
               this.nudBarCount.Value = this.markBlock.NumberOfBars;
            if (this.nudHorizontalDistribution != null)
               this.nudHorizontalDistribution.Value = (decimal) this.markBlock.HorizontalDistribution;
            // An empty block revision is replaced by a suggestion read from the drawing's
            // properties.
            if (this.tbRevision != null)
               if (string.IsNullOrEmpty(this.markBlock.Revision) && this.markBlock?.SupportEntity.Database != null)
                  // suggestion de la révision de la fenêtre sur propriétés du dessin
               {
                  var drawingProperties = new MyDrawingProperties(this.markBlock.SupportEntity.Database);
                  this.tbRevision.Text = drawingProperties.Revision;
               }
               else
                  this.tbRevision.Text = this.markBlock.Revision;
            if (this.cbScale != null)
               this.cbScale.Text = this.markBlock.Scale.ToString();
         }
      }

      #endregion

      /// <summary>
      /// Disables the bar count on the first valid annotation that is a distribution dimension or
      /// bar seen from end, skipping invalid or erased ids.
      /// </summary>
      private void DisableBarCountTextBoxIfAutomatic()
      {
         if (this.nudBarCount == null)
            return;
         if (this.markBlock == null)
            throw new NullMemberException(nameof(this.markBlock));
         foreach (var objectId in this.markBlock.AnnotationIds)
         {
            if (objectId.IsInvalidOrErased())
               continue;
            var annotation = objectId.GetObject(OpenMode.ForRead, false);
            if (DistributionDimension.IsDistributionDimension(annotation) ||
                BarSeenFromEnd.IsBarSeeFromEnd(annotation))
            {
               this.nudBarCount.Enabled = false;
               break;
            }
         }
      }
   }
}
