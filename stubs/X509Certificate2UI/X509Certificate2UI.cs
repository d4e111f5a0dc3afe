// Stand-in: Mono's X509Certificate2UI.SelectFromCollection throws NotImplementedException, and on
// Windows it is the system's certificate picker. This plain Windows Forms dialog lists the given
// certificates and returns the one chosen; the rest of the certificate code is the framework's.
// It stands in the framework's namespace in place of System.Security.dll, which the program does
// not reference.
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace System.Security.Cryptography.X509Certificates
{
    public enum X509SelectionFlag
    {
        SingleSelection
    }

    public static class X509Certificate2UI
    {
        /// <summary>
        /// Shows the certificates in a modal list; returns a new collection holding the chosen
        /// certificate, or an empty one when the dialog is cancelled or nothing is chosen.
        /// </summary>
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
        {
            X509Certificate2Collection selected = new X509Certificate2Collection();
            using (Form dialog = new Form())
            {
                dialog.Text = title;
                dialog.ClientSize = new Size(460, 300);
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.MaximizeBox = false;
                dialog.MinimizeBox = false;

                Label label = new Label();
                label.Text = message;
                label.SetBounds(12, 9, 436, 30);

                ListView list = new ListView();
                list.View = View.Details;
                list.FullRowSelect = true;
                list.MultiSelect = false;
                list.HideSelection = false;
                list.SetBounds(12, 42, 436, 210);
                list.Columns.Add("Кому выдан", 150);
                list.Columns.Add("Кем выдан", 150);
                list.Columns.Add("Действителен до", 110);
                foreach (X509Certificate2 certificate in certificates)
                {
                    ListViewItem item = new ListViewItem(certificate.GetNameInfo(X509NameType.SimpleName, false));
                    item.SubItems.Add(certificate.GetNameInfo(X509NameType.SimpleName, true));
                    item.SubItems.Add(certificate.NotAfter.ToShortDateString());
                    item.Tag = certificate;
                    list.Items.Add(item);
                }

                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(292, 264, 75, 23);
                Button cancel = new Button();
                cancel.Text = "Отмена";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(373, 264, 75, 23);

                dialog.Controls.AddRange(new Control[] { label, list, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog() == DialogResult.OK && list.SelectedItems.Count > 0)
                {
                    selected.Add((X509Certificate2)list.SelectedItems[0].Tag);
                }
            }
            return selected;
        }
    }
}
