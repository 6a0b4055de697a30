// Stand-in for AutoCAD's ribbon (AdWindows, namespace Autodesk.Windows) and its palette sets
// (acmgd, Autodesk.AutoCAD.Windows). The ribbon holds its tabs, panels and buttons as plain
// collections; where AutoCAD keeps a WPF value that is only held (a button's images and
// orientation), it is typed object so that the ribbon loads where WPF doesn't run.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// Null until AutoCAD has brought up its ribbon; the host sets it then.
        /// </summary>
        public static RibbonControl Ribbon { get; set; }
    }

    public class RibbonControl
    {
        public RibbonControl() => Tabs = new RibbonTabCollection(this);

        public RibbonTabCollection Tabs { get; }

        public RibbonTab ActiveTab { get; set; }
    }

    /// <summary>
    /// A tab added here knows the ribbon it was added to.
    /// </summary>
    public class RibbonTabCollection : Collection<RibbonTab>
    {
        readonly RibbonControl owner;

        internal RibbonTabCollection(RibbonControl owner) => this.owner = owner;

        protected override void InsertItem(int index, RibbonTab item)
        {
            item.RibbonControl = owner;
            base.InsertItem(index, item);
        }
    }

    public class RibbonTab
    {
        public string Title { get; set; }

        public string Id { get; set; }

        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();

        public RibbonControl RibbonControl { get; internal set; }
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }

        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public enum RibbonItemSize
    {
        Standard,
        Large,
    }

    [Flags]
    public enum RibbonItemResizeStyles
    {
        None = 0,
        Shrink = 1,
    }

    public class RibbonItem
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public bool ShowText { get; set; }

        public bool ShowImage { get; set; }

        public object Image { get; set; }

        public object LargeImage { get; set; }

        public RibbonItemSize Size { get; set; }

        public RibbonItemResizeStyles ResizeStyle { get; set; }
    }

    public class RibbonRowPanel : RibbonItem
    {
    }

    public class RibbonCommandItem : RibbonItem
    {
        public object CommandParameter { get; set; }

        public ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        public object Orientation { get; set; }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// A dockable palette in AutoCAD; here a plain window that shows the visual added to it.
    /// </summary>
    public class PaletteSet
    {
        readonly Window window;

        public PaletteSet(string name) => window = new Window { Title = name, Width = 400, Height = 500, Topmost = true };

        public void AddVisual(string name, Visual control) => window.Content = control;

        public bool Visible
        {
            get => window.IsVisible;
            set
            {
                if (value)
                    window.Show();
                else
                    window.Hide();
            }
        }
    }
}
