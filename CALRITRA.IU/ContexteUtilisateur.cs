/*
 * Saves and restores per-user Windows Forms state. Form placement, splitter positions, text box
 * text, check box state and single values go into a registry subkey named by the constructor
 * argument. Janus grid, Janus dock-panel and DotNetBar layouts go into files in a folder of that
 * same name under the user's application-data path. Each call picks either the versioned location
 * or the one a level above it. Every save and restore swallows its own errors, so a failed restore
 * leaves the control as it was, but a type that no branch handles throws ArgumentException.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;

namespace CALRITRA.IU
{
    /// <summary>
    /// Holds no open key or stream between calls: each save or restore opens its own registry key
    /// or file and closes it before returning, so an instance can be kept for the life of a form
    /// and called at any time.
    /// </summary>
    public class ContexteUtilisateur
    {
        /// <summary>
        /// Used twice: as the registry subkey name under the application's user key, and as the
        /// folder name under the application-data path, so registry values and layout files for one
        /// context share one name.
        /// </summary>
        private string nomSousCleSousDossier;
        //Chemins des dossiers UserAppData
        private string pathVersion;
        /// <summary>
        /// Parent folder of pathVersion, used when Version is false so the files are found again
        /// whatever the application version.
        /// </summary>
        private string pathSansVersion;

        #region Sauvegarde/Restauration des paramétrages d'un composant

        /// <summary>
        /// Both paths are computed once here; pathSansVersion is pathVersion cut at its last
        /// directory separator, so a path ending in "...\Product\1.0" gives "...\Product".
        /// </summary>
        public ContexteUtilisateur(string Nom)
        {
            this.nomSousCleSousDossier = Nom;
            this.pathVersion = Application.UserAppDataPath;
            this.pathSansVersion = pathVersion.Substring(0, pathVersion.LastIndexOf(Path.DirectorySeparatorChar));
        }

        public void Sauver(object Objet)
        {
            // Without a Version argument, data goes to the location one level above the versioned
            // one.
            Sauver(Objet, false);
        }

        public void Sauver(object Objet, bool Version)
        {
            // A form of any depth below Form is matched by its type; the other controls match only
            // the exact type or its direct base type by full name. Janus and DotNetBar types are
            // matched by name and used through reflection, so this assembly needs no reference to
            // them.
            if (Objet is Form)
            {
                this.sauverForm((Form)Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "System.Windows.Forms.Splitter" || Objet.GetType().BaseType.ToString() == "System.Windows.Forms.Splitter")
            {
                this.sauverSplitter((Splitter)Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "System.Windows.Forms.TextBox" || Objet.GetType().BaseType.ToString() == "System.Windows.Forms.TextBox")
            {
                this.sauverTextBox((TextBox)Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "System.Windows.Forms.CheckBox" || Objet.GetType().BaseType.ToString() == "System.Windows.Forms.CheckBox")
            {
                this.sauverCheckBox((CheckBox)Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "Janus.Windows.GridEX.GridEX" || Objet.GetType().BaseType.ToString() == "Janus.Windows.GridEX.GridEX")
            {
                this.sauverGridEx(Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "Janus.Windows.UI.Dock.UIPanelManager" || Objet.GetType().BaseType.ToString() == "Janus.Windows.UI.Dock.UIPanelManager")
            {
                this.sauverJanusPanelManager(Objet, Version);
                return;
            }

            //Nécessite une dll supplémentaire
            if (Objet.GetType().ToString() == "DevComponents.DotNetBar.DotNetBarManager" || Objet.GetType().BaseType.ToString() == "DevComponents.DotNetBar.DotNetBarManager")
            {
                this.sauverDotNetBarManager(Objet, Version);
                return;
            }

            // Reached by any type not matched above; a null Objet never gets here because the
            // GetType calls before it throw first.
            throw new System.ArgumentException("Objet <" + Objet.GetType().ToString() + "> non géré.");
        }

        public void Sauver(object Objet, string Cle)
        {
            // Without a Version argument, the value goes under the key one level above the
            // versioned one.
            Sauver(Objet, Cle, false);
        }

        public void Sauver(object Objet, string Cle, bool Version)
        {
            // String is checked by full name because it is a reference type and would fail the
            // IsValueType test.
            if (Objet.GetType().IsValueType || Objet.GetType().ToString() == "System.String")
            {
                this.sauverValeur(Objet, Cle, Version);
                return;
            }

            // Controls and other reference types must go through Sauver(object) instead, which
            // needs no key name.
            throw new System.ArgumentException("L'objet <" + Objet.GetType().ToString() + "> n'est pas un type valeur.");
        }

        public void Restaurer(object Objet)
        {
            // Reads from the same location that Sauver(object) without Version writes to.
            Restaurer(Objet, false);
        }

        public void Restaurer(object Objet, bool Version)
        {
            //Si l'on maintient SHift enfoncé, on n'effectue pas le traitement
            if (Control.ModifierKeys == Keys.Shift) return;

            if (Objet is Form)
            {
                this.restaurerForm((Form)Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "System.Windows.Forms.Splitter" || Objet.GetType().BaseType.ToString() == "System.Windows.Forms.Splitter")
            {
                this.restaurerSplitter((Splitter)Objet, Version);
                return;
            }
            
            if (Objet.GetType().ToString() == "System.Windows.Forms.TextBox" || Objet.GetType().BaseType.ToString() == "System.Windows.Forms.TextBox")
            {
                this.restaurerTextBox((TextBox)Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "System.Windows.Forms.CheckBox" || Objet.GetType().BaseType.ToString() == "System.Windows.Forms.CheckBox")
            {
                this.restaurerCheckBox((CheckBox)Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "Janus.Windows.GridEX.GridEX" || Objet.GetType().BaseType.ToString() == "Janus.Windows.GridEX.GridEX")
            {
                this.restaurerGridEx(Objet, Version);
                return;
            }

            if (Objet.GetType().ToString() == "Janus.Windows.UI.Dock.UIPanelManager" || Objet.GetType().BaseType.ToString() == "Janus.Windows.UI.Dock.UIPanelManager")
            {
                this.restaurerJanusPanelManager(Objet, Version);
                return;
            }

            //Nécessite une dll supplémentaire
            if (Objet.GetType().ToString() == "DevComponents.DotNetBar.DotNetBarManager" || Objet.GetType().BaseType.ToString() == "DevComponents.DotNetBar.DotNetBarManager")
            {
                this.restaurerDotNetBarManager(Objet, Version);
                return;
            }

            throw new System.ArgumentException("Objet <" + Objet.GetType().ToString() + "> non géré.");
        }

        public string Restaurer(string Cle)
        {
            // Reads the value that Sauver(object, string) without Version wrote.
            return Restaurer(Cle, false);
        }

        public string Restaurer(string Cle, bool Version)
        {
            //Si l'on maintient SHift enfoncé, on n'effectue pas le traitement
            if (Control.ModifierKeys == Keys.Shift) return "";

            // Returns "" when the value is absent or any error occurs, so callers cannot tell a
            // stored empty string from a missing one.
            return this.restaurerString(Cle, Version);
        }

        //Ouvre ou créé (mais ne crée pas l'arborescence) l'arborescence dans la clef de registre UserAppData
        private RegistryKey OuvrirRegistre(bool Version)
        {
            if (Version)
            {
                // The using disposes only the application's user key; the subkey returned by
                // CreateSubKey stays open and the caller must close it.
                using (RegistryKey registre = Application.UserAppDataRegistry)
                    return registre.CreateSubKey(this.nomSousCleSousDossier);
            }
            else
            {
                string ssdossier;
                using (RegistryKey registre = Application.UserAppDataRegistry)
                    ssdossier = registre.Name;
                // Strips the hive name and its backslash: a key named
                // "HKEY_CURRENT_USER\Software\A\B\1.0" becomes "Software\A\B\1.0".
                ssdossier = ssdossier.Substring(Registry.CurrentUser.Name.Length + 1);
                // Drops the last segment, the version, so "Software\A\B\1.0" becomes
                // "Software\A\B".
                ssdossier = ssdossier.Substring(0, ssdossier.LastIndexOf("\\"));
                // Opened writable so that CreateSubKey can add the context subkey under it; the
                // returned subkey belongs to the caller.
                using (RegistryKey parent = Registry.CurrentUser.OpenSubKey(ssdossier, true))
                    return parent.CreateSubKey(this.nomSousCleSousDossier);
            }

        }

        //Sauver/Restaurer - Form
        private void sauverForm(Form frmX, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Mémorisation du formulaire dans la base de registre Windows
                cle = OuvrirRegistre(Version);
                // FormWindowState is not an Int32, so SetValue stores it as its name text, such as
                // "Maximized"; restaurerForm reads it back as a string.
                cle.SetValue("WindowState", frmX.WindowState);
                // Position and size are Int32 and are stored as DWORD values, which restaurerForm
                // casts straight back to int.
                cle.SetValue("Top", frmX.Top);
                cle.SetValue("Left", frmX.Left);
                cle.SetValue("Size.Height", frmX.Size.Height);
                cle.SetValue("Size.Width", frmX.Size.Width);
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                // Closes the subkey opened by OuvrirRegistre; an exception in OuvrirRegistre
                // leaves cle null and nothing to close.
                if (cle != null) cle.Close();
            }
        }

        private void restaurerForm(Form frmX, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Restauration du forumlaire depuis la base de registre Windows
                cle = OuvrirRegistre(Version);
                // CreateSubKey in OuvrirRegistre creates the subkey when missing, so a first
                // restore finds an empty key and every read falls back to its default.
                if (cle != null)
                {
                    string wstate;
                    // Missing state defaults to "Normal", which sends the restore to the bounds
                    // branch below.
                    wstate = (string)cle.GetValue("WindowState", FormWindowState.Normal.ToString());

                    if (wstate != FormWindowState.Normal.ToString())
                    {
                        if (wstate == FormWindowState.Maximized.ToString())
                        {
                            frmX.WindowState = FormWindowState.Maximized;
                        }
                        else
                        {
                            // Any stored text other than "Normal" or "Maximized" ends here and
                            // gives a minimized form.
                            frmX.WindowState = FormWindowState.Minimized;
                        }
                    }
                    else
                    {
                        // Position and size are applied only for a normal window; a maximized or
                        // minimized form keeps its current bounds.
                        int top, left, hauteur, largeur;
                        top = (int)cle.GetValue("Top", frmX.Top);
                        left = (int)cle.GetValue("Left", frmX.Left);
                        hauteur = (int)cle.GetValue("Size.Height", frmX.Size.Height);
                        largeur = (int)cle.GetValue("Size.Width", frmX.Size.Width);
                        // SetBounds takes x, y, width, height, so left and top come first, unlike
                        // the order in which they were read.
                        frmX.SetBounds(left, top, largeur, hauteur);
                    }
                }
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (cle != null) cle.Close();
            }
        }

        //Sauver/Restaurer - Splitter
        private void sauverSplitter(Splitter splX, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Mémorisation du splitter dans la base de registre Windows
                cle = OuvrirRegistre(Version);
                // Prefixing the value with the control's name lets several controls share one
                // subkey; two splitters with the same Name in one context overwrite each other.
                cle.SetValue(splX.Name + ".SplitPosition", splX.SplitPosition);
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (cle != null) cle.Close();
            }
        }

        private void restaurerSplitter(Splitter splX, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Restauration du splitter depuis la base de registre Windows
                cle = OuvrirRegistre(Version);
                // The current position is the default, so a missing value leaves the splitter
                // where it is.
                if (cle != null) splX.SplitPosition = (int)cle.GetValue(splX.Name + ".SplitPosition", splX.SplitPosition);
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (cle != null) cle.Close();
            }
        }

        //Sauver/Restaurer - TextBox
        private void sauverTextBox(TextBox txtX, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Mémorisation de la TextBox dans la base de registre Windows
                cle = OuvrirRegistre(Version);
                // Stored as a string value named after the text box, so an empty Text is saved as
                // an empty string.
                cle.SetValue(txtX.Name + ".Text", txtX.Text);
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (cle != null) cle.Close();
            }
        }

        private void restaurerTextBox(TextBox txtX, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Restauration de la TextBox depuis la base de registre Windows
                cle = OuvrirRegistre(Version);
                // The current text is the default, so a text box with no saved value keeps its
                // text.
                if (cle != null) txtX.Text = (string)cle.GetValue(txtX.Name + ".Text", txtX.Text);
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (cle != null) cle.Close();
            }
        }

        //Sauver/Restaurer - CheckBox
        private void sauverCheckBox(CheckBox chkX, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Mémorisation de la CheckBox dans la base de registre Windows
                cle = OuvrirRegistre(Version);
                // A bool is not one of the types SetValue maps directly, so it is stored as the
                // text "True" or "False".
                cle.SetValue(chkX.Name + ".Checked", chkX.Checked);
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (cle != null) cle.Close();
            }
        }

        private void restaurerCheckBox(CheckBox chkX, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Restauration de la CheckBox depuis la base de registre Windows
                cle = OuvrirRegistre(Version);
                // The stored text is parsed back with bool.Parse; a value that cannot be parsed
                // raises an exception that the catch swallows, leaving Checked unchanged.
                if (cle != null) chkX.Checked = bool.Parse((string)cle.GetValue(chkX.Name + ".Checked", chkX.Checked));
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (cle != null) cle.Close();
            }
        }

        //Sauver/Restaurer - Janus.Windows.GridEX.GridEX
        private void sauverGridEx(object gexX, bool Version)
        {
            string path;
            FileStream fs = null;
            try
            {
                //Mémorisation de la grille dans un fichier de mise en forme (XML)
                if (Version)
                {
                    path = this.pathVersion;
                }
                else
                {
                    path = this.pathSansVersion;
                }
                // Both the versioned and unversioned branches end in a folder named after the
                // context.
                path = path + "\\" + this.nomSousCleSousDossier;

                // The folder is created on save only; restore never creates it.
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                // The grid's Name property, read through reflection, becomes the file name, so
                // each grid in a context needs its own Name, e.g. "grilleX" gives "grilleX.gxl".
                path = path + "\\" + gexX.GetType().GetProperty("Name").GetValue(gexX, null) + ".gxl";

                // FileMode.Create replaces any earlier layout file of that name.
                fs = new FileStream(path, FileMode.Create);

                // The grid writes its layout into the open stream; the finally closes the stream
                // even if the call fails.
                gexX.GetType().GetMethod("SaveLayoutFile").Invoke(gexX, new object[] { fs });

            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        private void restaurerGridEx(object gexX, bool Version)
        {
            string path;
            FileStream fs = null;
            try
            {
                //Restauration de la grille depuis le fichier de mise en forme (XML)
                if (Version)
                {
                    path = this.pathVersion;
                }
                else
                {
                    path = this.pathSansVersion;
                }
                // Must build the same path as sauverGridEx, or a saved layout is never found.
                path = path + "\\" + this.nomSousCleSousDossier + "\\" + gexX.GetType().GetProperty("Name").GetValue(gexX, null) + ".gxl";

                // Throws when no layout was saved yet; the catch swallows it and the grid keeps
                // its current layout.
                fs = new FileStream(path, FileMode.Open);

                gexX.GetType().GetMethod("LoadLayoutFile").Invoke(gexX, new object[] { fs });

            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        //Sauver/Restaurer - Janus.Windows.UI.Dock.UIPanelManager
        private void sauverJanusPanelManager(object uipmX, bool Version)
        {
            string path;
            FileStream fs = null;
            try
            {
                //Mémorisation du PanelManager dans un fichier de mise en forme (XML)
                if (Version)
                {
                    path = this.pathVersion;
                }
                else
                {
                    path = this.pathSansVersion;
                }
                path = path + "\\" + this.nomSousCleSousDossier;

                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                // The file is named after the panel manager's container control, not the manager
                // itself, so two managers on one container share a file.
                path = path + "\\" + ((Control)uipmX.GetType().GetProperty("ContainerControl").GetValue(uipmX, null)).Name + ".xml";

                fs = new FileStream(path, FileMode.Create);

                // Passing the Stream parameter type picks the overload that takes a stream.
                uipmX.GetType().GetMethod("SaveLayoutFile", new Type[] { typeof(Stream) }).Invoke(uipmX, new object[] { fs });

            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        private void restaurerJanusPanelManager(object uipmX, bool Version)
        {
            string path;
            FileStream fs = null;
            try
            {
                //Restauration du PanelManager depuis le fichier de mise en forme (XML)
                if (Version)
                {
                    path = this.pathVersion;
                }
                else
                {
                    path = this.pathSansVersion;
                }
                // Must match the path sauverJanusPanelManager writes, including the container's
                // name and the ".xml" extension.
                path = path + "\\" + this.nomSousCleSousDossier + "\\" + ((Control)uipmX.GetType().GetProperty("ContainerControl").GetValue(uipmX, null)).Name + ".xml";

                fs = new FileStream(path, FileMode.Open);

                // A missing file makes the FileStream above throw before this call, and the catch
                // leaves the panels as they are.
                uipmX.GetType().GetMethod("LoadLayoutFile", new Type[] { typeof(Stream) }).Invoke(uipmX, new object[] { fs });

            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }

        //Sauver/Restaurer - DevComponents.DotNetBar.DotNetBarManager
        private void sauverDotNetBarManager(object dnbX, bool Version)
        {
            string path;
            try
            {
                //Mémorisation du DotNetBarManager dans un fichier de mise en forme (XML)
                if (Version)
                {
                    path = this.pathVersion;
                }
                else
                {
                    path = this.pathSansVersion;
                }
                path = path + "\\" + this.nomSousCleSousDossier;

                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                // DefinitionName is used as the file name as it stands, with no extension added
                // here.
                path = path + "\\" + dnbX.GetType().GetProperty("DefinitionName").GetValue(dnbX, null);

                // The manager receives a path string and opens the file itself, so there is no
                // stream here and no finally block.
                dnbX.GetType().GetMethod("SaveDefinition").Invoke(dnbX, new object[] { path });

            }
            catch
            {
                //Ne rien faire
            }
        }

        private void restaurerDotNetBarManager(object dnbX, bool Version)
        {
            string path;
            try
            {
                //Restauration du DotNetBarManager depuis le fichier de mise en forme (XML)
                if (Version)
                {
                    path = this.pathVersion;
                }
                else
                {
                    path = this.pathSansVersion;
                }
                // Same path as sauverDotNetBarManager builds; nothing checks that the file exists
                // before the call.
                path = path + "\\" + this.nomSousCleSousDossier + "\\" + dnbX.GetType().GetProperty("DefinitionName").GetValue(dnbX, null);

                dnbX.GetType().GetMethod("LoadDefinition").Invoke(dnbX, new object[] { path });

            }
            catch
            {
                //Ne rien faire
            }
        }

        //Sauver/Restaurer - Valeur
        private void sauverValeur(object objX, string Cle, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Mémorisation dans la base de registre Windows
                cle = OuvrirRegistre(Version);
                // SetValue picks the registry kind from the boxed type: an int becomes a DWORD, a
                // string a string value, and other value types their text.
                cle.SetValue(Cle, objX);
            }
            catch
            {
                //Ne rien faire
            }
            finally
            {
                if (cle != null) cle.Close();
            }
        }

        private string restaurerString(string Cle, bool Version)
        {
            RegistryKey cle = null;
            try
            {
                //Restauration depuis la base de registre Windows
                cle = OuvrirRegistre(Version);
                // OuvrirRegistre creates the key when absent, so this branch is taken even before
                // anything was saved.
                if (cle != null)
                {
                    // A value stored by sauverValeur from an int is a DWORD, returned as its text.
                    return cle.GetValue(Cle, "").ToString();
                }
                else
                {
                    // Returned only if OuvrirRegistre yields null without throwing.
                    return "";
                }
            }
            catch
            {
                //Renvoyer ""
                return "";
            }
            finally
            {
                // The finally closes the key even after a return inside the try, so every path
                // through here releases it.
                if (cle != null) cle.Close();
            }
        }

        #endregion
    }
}
