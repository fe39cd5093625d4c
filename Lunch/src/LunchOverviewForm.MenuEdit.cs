/*
 * Loads the menu in the current grid row into the editor controls, fills the export list for the
 * chosen export scope, redraws the menu grid when the show-all box changes, and disposes the
 * form's components. EditMenu reads grid cells by fixed column position and maps the shown
 * supplier, place and interval names back to ids. It then stores the matching menu's Id in
 * selectedMenuId. The export handler fills remap in step with the list box items, so a list index
 * can be turned into an Id.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;

namespace Lunch
{
    public partial class LunchOverviewForm : Form
    {
        private void EditMenu()
        {
            // Each read below depends on this column order: date, supplier, place, interval,
            // title, description, price.
            int modifiedMenuRow = dgvMenus.CurrentCell.RowIndex;
            // The supplier is found by its displayed name. An unmatched name gives the default
            // pair, whose Key is 0.
            int supplierId = distributers.FirstOrDefault(x => x.Value == dgvMenus.Rows[modifiedMenuRow].Cells[1].Value.ToString()).Key;
            string supplierDescription = distributers[supplierId];
            cbSupplierMenu.SelectedItem = supplierDescription;
    
            string dateString = dgvMenus.Rows[modifiedMenuRow].Cells[0].Value.ToString();
            // The cell text is parsed with the current culture. Any time part does not matter,
            // because the menu match below compares only Date.
            DateTime lunchDate = DateTime.Parse(dateString);
            dtpMenuDate.Value = lunchDate;

            // The place and interval ids are needed only for the menu match below. The combo boxes
            // themselves are set through their Text.
            int locationId = lunchPlaces.FirstOrDefault(lp => lp.Name == dgvMenus.Rows[modifiedMenuRow].Cells[2].Value.ToString()).Id;

            cbbMenuLocation.Text = dgvMenus.Rows[modifiedMenuRow].Cells[2].Value.ToString();

            int intervalId = lunchIntervals.FirstOrDefault(li => li.Name == dgvMenus.Rows[modifiedMenuRow].Cells[3].Value.ToString()).Id;

            cbbMenuInterval.Text = dgvMenus.Rows[modifiedMenuRow].Cells[3].Value.ToString();
            string lunchTitle = dgvMenus.Rows[modifiedMenuRow].Cells[4].Value.ToString();
            tbxMenuTitle.Text = lunchTitle;

            string lunchDesc = dgvMenus.Rows[modifiedMenuRow].Cells[5].Value.ToString();
            tbMenuDescription.Text = lunchDesc;

            string price = dgvMenus.Rows[modifiedMenuRow].Cells[6].Value.ToString();  // poljubljen karton zaradi vejice             
            int priceSeparatorIndex = price.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // Keeps the text up to two characters after the current culture's decimal separator,
            // so "55,00 x" becomes "55,00". The price cell must contain the separator followed by
            // at least two characters, or Substring throws. decimal.Parse then uses the current
            // culture too.
            decimal parsedPrice = decimal.Parse(price.Substring(0, priceSeparatorIndex + 3));
            nudMenuPrice.Value = parsedPrice; // := 55,00

            // The menu is found by matching every field read from the row, and its Id becomes
            // selectedMenuId.
            LunchMenu selectedMenu = lunchMenus.FirstOrDefault(lm => lm.SupplierId == supplierId && lm.LunchDesc.Equals(lunchDesc) && lm.Title.Equals(lunchTitle)
                && lm.PlaceId == locationId && lm.IntervalId == intervalId && lm.Date.Date == lunchDate.Date);

            // The grid row must correspond to a menu in lunchMenus, because the Id is read
            // straight from the match.
            selectedMenuId = selectedMenu.Id;

            // These buttons are enabled only after selectedMenuId has been set from the match.
            btnAddSaveLunch.Enabled = true;
            btnIgnoreChanges.Enabled = true;
            btnRemoveLunch.Enabled = true;

            EnableMenuEntryOptions();
        }

        private void cbbExportUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the list and starting counter at 0 keeps each item's position equal to its
            // index in remap.
            lbxExportUsers.Items.Clear();
            int counter = 0;
            switch (cbbExportUsers.SelectedIndex)
            {
                // Index 0 hides and disables the list and leaves it empty.
                case 0:
                    lbxExportUsers.Enabled = false;
                    lbxExportUsers.Visible = false;
                    break;
                case 1:
                    lbxExportUsers.Enabled = true;
                    lbxExportUsers.Visible = true;
                    
                    if (lunchUsers != null)
                    {
                        // Users with Ids 7 and 12 become items 0 and 1 and remap becomes {7, 12},
                        // so item 1 maps to Id 12. If lunchUsers is null, the list stays empty and
                        // remap is not replaced.
                        remap = new int[lunchUsers.Count];
                        foreach (User u in lunchUsers)
                        {
                            lbxExportUsers.Items.Add(u.LastAndFirstName);
                            remap[counter++] = u.Id;
                        }
                    }
                    break;
                case 2:
                    lbxExportUsers.Enabled = true;
                    lbxExportUsers.Visible = true;
                    
                    if (departments != null)
                    {                        
                       // The list box is passed by reference to LoadDepartmentsToList, and this
                       // branch does not assign remap.
                       LoadDepartmentsToList(ref lbxExportUsers);
                    }                    
                    break;
                case 3:
                    lbxExportUsers.Enabled = true;
                    lbxExportUsers.Visible = true;
                    if (userList != null)
                    {
                        // This uses the same pairing as for users, but with user list names and
                        // their Ids.
                        remap = new int[userList.Count];
                        foreach (UserList ul in userList)
                        {
                            lbxExportUsers.Items.Add(ul.Name);
                            remap[counter++] = ul.Id;
                        }
                    }
                    break;
            }

        }

        private void chbShowAllMenus_CheckedChanged(object sender, EventArgs e)
        {
            // Checking or unchecking the box both rebuild the menu grid.
            DisplayMenus();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components can be null, so it is disposed only when present and only when disposing
            // is true. base.Dispose runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }    
}
