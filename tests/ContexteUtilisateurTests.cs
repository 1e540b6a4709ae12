/*
 * Checks that ContexteUtilisateur writes a control's state and brings it back. Each test calls
 * Sauver on a control, changes the control, calls Restaurer and expects the saved state again. The
 * same object also stores free values under a key and keeps two storages chosen by a boolean flag.
 * It rejects unhandled types with ArgumentException.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CALRITRA.IU;
using Xunit;

namespace CALRITRA.Tests
{
    public class ContexteUtilisateurTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// context, named with a fresh GUID so that names differ between tests and runs.
        /// </summary>
        private ContexteUtilisateur contexte = new ContexteUtilisateur("Tests" + Guid.NewGuid().ToString("N"));

        private class FormulaireDeBase : Form { }

        /// <summary>
        /// Two levels of derivation check that a form reached only through an intermediate class is
        /// still handled as a form.
        /// </summary>
        private class FormulaireDeLApplication : FormulaireDeBase { }

        [Fact]
        public void FormulaireRestaureSaPositionEtSaTaille()
        {
            // Un formulaire dérivé d'un formulaire de base de l'application l'est aussi.
            foreach (Form f in new Form[] { new Form(), new FormulaireDeLApplication() })
            {
                f.SetBounds(10, 20, 300, 200);
                contexte.Sauver(f);
                f.SetBounds(0, 0, 150, 150);
                contexte.Restaurer(f);
                Assert.Equal(new Rectangle(10, 20, 300, 200), f.Bounds);
            }
        }

        [Fact]
        public void SeparateurRestaureSaPosition()
        {
            Form f = new Form();
            Panel p = new Panel { Dock = DockStyle.Left, Width = 120 };
            Splitter s = new Splitter { Name = "splX", Dock = DockStyle.Left };
            // Docking handles the last control of the collection first, so the panel takes the
            // left edge and the splitter sits just right of it.
            f.Controls.AddRange(new Control[] { s, p });
            // Layout must run before saving so that SplitPosition already holds the panel's
            // 120-pixel width; the 60 set afterwards is then overwritten by the restore.
            f.PerformLayout();
            contexte.Sauver(s);
            s.SplitPosition = 60;
            contexte.Restaurer(s);
            Assert.Equal(120, s.SplitPosition);
        }

        [Fact]
        public void ZoneDeTexteEtCaseACocherRestaurees()
        {
            TextBox t = new TextBox { Name = "txtX", Text = "bonjour" };
            CheckBox c = new CheckBox { Name = "chkX", Checked = true };
            contexte.Sauver(t);
            contexte.Sauver(c);
            t.Text = "autre";
            c.Checked = false;
            contexte.Restaurer(t);
            contexte.Restaurer(c);
            Assert.Equal("bonjour", t.Text);
            Assert.True(c.Checked);
        }

        [Fact]
        public void CaseACocherSansValeurSauveeResteInchangee()
        {
            // Nothing was ever saved under this name, so restoring must leave the checked state as
            // it is rather than apply a default.
            CheckBox c = new CheckBox { Name = "chkJamaisSauvee", Checked = true };
            contexte.Restaurer(c);
            Assert.True(c.Checked);
        }

        [Fact]
        public void GrilleJanusRestaureSaDisposition()
        {
            Janus.Windows.GridEX.GridEX g = new Janus.Windows.GridEX.GridEX { Name = "gexX", Size = new Size(200, 80) };
            contexte.Sauver(g);
            g.Size = new Size(10, 10);
            contexte.Restaurer(g);
            Assert.Equal(new Size(200, 80), g.Size);
        }

        [Fact]
        public void GestionnaireDePanneauxRestaureLaDisposition()
        {
            Form f = new Form { Name = "frmPanneaux" };
            Panel p = new Panel { Name = "pnlX", Bounds = new Rectangle(5, 6, 70, 80) };
            f.Controls.Add(p);
            Janus.Windows.UI.Dock.UIPanelManager m = new Janus.Windows.UI.Dock.UIPanelManager { ContainerControl = f };
            contexte.Sauver(m);
            p.Bounds = new Rectangle(0, 0, 10, 10);
            contexte.Restaurer(m);
            Assert.Equal(new Rectangle(5, 6, 70, 80), p.Bounds);
        }

        [Fact]
        public void DefinitionDotNetBarRestauree()
        {
            DevComponents.DotNetBar.DotNetBarManager m = new DevComponents.DotNetBar.DotNetBarManager { DefinitionName = "Barres.xml", Style = "Office2003" };
            contexte.Sauver(m);
            m.Style = "Autre";
            contexte.Restaurer(m);
            Assert.Equal("Office2003", m.Style);
        }

        [Fact]
        public void ValeurSauveeParCleEstRelue()
        {
            // Values come back as text: the integer 42 reads back as "42", and an unknown key
            // gives an empty result rather than an exception.
            contexte.Sauver("valeur", "Cle");
            Assert.Equal("valeur", contexte.Restaurer("Cle"));
            contexte.Sauver(42, "Entier");
            Assert.Equal("42", contexte.Restaurer("Entier"));
            Assert.Equal("", contexte.Restaurer("CleAbsente"));
        }

        [Fact]
        public void StockageParVersionDistinctDuStockagePartage()
        {
            // The flag picks the storage: false and true keep separate values for the same control
            // name, and each restore reads the text saved with the same flag.
            TextBox t = new TextBox { Name = "txtV", Text = "partagee" };
            contexte.Sauver(t, false);
            t.Text = "version";
            contexte.Sauver(t, true);
            contexte.Restaurer(t, false);
            Assert.Equal("partagee", t.Text);
            contexte.Restaurer(t, true);
            Assert.Equal("version", t.Text);
        }

        [Fact]
        public void TypesNonGeresRefuses()
        {
            // A label is handled neither for saving nor for restoring, and a plain object is
            // refused as a keyed value.
            Assert.Throws<ArgumentException>(() => contexte.Sauver(new Label()));
            Assert.Throws<ArgumentException>(() => contexte.Restaurer(new Label()));
            Assert.Throws<ArgumentException>(() => contexte.Sauver(new object(), "Cle"));
        }
    }
}
