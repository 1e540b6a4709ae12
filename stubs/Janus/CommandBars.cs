// Stand-in de Janus.Windows.UI.CommandBars : gestionnaire de commandes, barres et menu contextuel.
// SetContextMenu donne à l'icône de notification un vrai menu fait des commandes du menu
// contextuel (texte de la commande du gestionnaire de même clé, séparateur gardé) ; un clic sur
// un élément lève CommandClick avec cette commande.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Janus.Windows.UI.CommandBars
{
    public enum CommandType { Command, Separator }

    public class UICommand
    {
        public UICommand(string key)
        {
            Key = key;
        }

        public string Key { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public Image Image { get; set; }
        public CommandType CommandType { get; set; }
    }

    public class UICommandCollection : List<UICommand>
    {
        public UICommand this[string key]
        {
            get { return Find(c => c.Key == key); }
        }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(UICommand command)
        {
            Command = command;
        }

        public UICommand Command { get; private set; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class UIContextMenu : Component, ISupportInitialize
    {
        public UICommandManager CommandManager { get; set; }
        public UICommandCollection Commands { get; } = new UICommandCollection();
        public string Key { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class UIRebar : Control, ISupportInitialize
    {
        public UICommandManager CommandManager { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class UICommandManager : Component, ISupportInitialize
    {
        private Dictionary<NotifyIcon, UIContextMenu> menusIcones = new Dictionary<NotifyIcon, UIContextMenu>();

        public UICommandManager(IContainer container)
        {
            container.Add(this);
        }

        public UICommandCollection Commands { get; } = new UICommandCollection();
        public List<UIContextMenu> ContextMenus { get; } = new List<UIContextMenu>();
        public ContainerControl ContainerControl { get; set; }
        public Guid Id { get; set; }
        public UIRebar TopRebar { get; set; }
        public UIRebar BottomRebar { get; set; }
        public UIRebar LeftRebar { get; set; }
        public UIRebar RightRebar { get; set; }

        public event CommandEventHandler CommandClick;

        public void SetContextMenu(NotifyIcon icone, UIContextMenu menu)
        {
            menusIcones[icone] = menu;
        }

        public void BeginInit() { }

        /// <summary>
        /// Les commandes ne sont connues qu'une fois l'initialisation finie : les menus des
        /// icônes sont construits ici.
        /// </summary>
        public void EndInit()
        {
            foreach (KeyValuePair<NotifyIcon, UIContextMenu> im in menusIcones)
            {
                ContextMenu menu = new ContextMenu();
                foreach (UICommand c in im.Value.Commands)
                {
                    if (c.CommandType == CommandType.Separator)
                    {
                        menu.MenuItems.Add("-");
                        continue;
                    }
                    UICommand commande = Commands[c.Key] ?? c;
                    menu.MenuItems.Add(commande.Text ?? commande.Key, delegate
                    {
                        if (CommandClick != null)
                            CommandClick(this, new CommandEventArgs(commande));
                    });
                }
                im.Key.ContextMenu = menu;
            }
        }
    }
}
