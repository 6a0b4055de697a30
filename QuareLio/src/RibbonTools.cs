/*
 * Creates and finds the PridaLor ribbon tab and builds its panels and buttons. The constructor
 * looks up the tab by title. If there is none, it creates one and adds it to the ribbon. If the
 * ribbon itself does not exist yet, it stores itself in Program.reactors.DeferredRibbon so that
 * AddDeferred can attach the tab later. Buttons carry their command string to AdskCommandHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using Autodesk.Windows;
using System.Windows.Media.Imaging;

namespace QuareLio {
	public class RibbonTools {
		static string title = "PridaLor";
		static string id = "QuareLioTab";
		public Autodesk.Windows.RibbonTab tab { get; set; }
		public bool TabExists { get; set; }

		/// <summary>
		/// Decodes the encoded bytes to a square bitmap of size pixels per side. API calls it with
		/// 16 and 24 for the small and large images.
		/// </summary>
		public static BitmapImage ImageFromBuffer(byte[] bytes, int size) {
			MemoryStream stream = new MemoryStream(bytes);
			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.DecodePixelHeight = size;
			image.DecodePixelWidth = size;
			image.StreamSource = stream;
			image.EndInit();
			return image;
		}

		/// <summary>
		/// Tab lookup is by title, so every instance works on the single PridaLor tab.
		/// </summary>
		public RibbonTools() {
			tab = HasTab();
			if (tab == null) {
				tab = new RibbonTab();
				tab.Title = title;
				tab.Id = id;
				TabExists = false;

				var ribbon = ComponentManager.Ribbon;
				if (ribbon != null) {
					ribbon.Tabs.Add(tab);
				} else {
					// Program.reactors must already be set, which Initialization does before
					// loading the ribbon. Otherwise this line throws.
					Program.reactors.DeferredRibbon = this;
				}
			} else {
				TabExists = true;
			}
		}

		/// <summary>
		/// Adds this instance's tab and returns true only when the ribbon now exists and has no tab
		/// titled PridaLor. It returns false while the ribbon is missing or the tab is already
		/// present.
		/// </summary>
		public bool AddDeferred() {
			if (HasTab() == null) {
				var ribbon = ComponentManager.Ribbon;
				if (ribbon == null) {
					return false;
				}
				ribbon.Tabs.Add(tab);
				return true;
			}
			return false;
		}

		public RibbonTab HasTab() {
			var ribbon = ComponentManager.Ribbon;
			if (ribbon == null) {
				if (Program.reactors.DeferredRibbon == null) {
					return null;
				}
				return Program.reactors.DeferredRibbon.tab;
			}
			var tabs = ribbon.Tabs;
			foreach (var tab in tabs) {
				if (tab.Title == title) {
					return tab;
				}
			}
			return null;
		}

		public RibbonPanel HasPanel(string name) {
			foreach (var panel in tab.Panels) {
				if (panel.Source.Title == name) {
					return panel;
				}
			}
			return null;
		}

		public RibbonRowPanel AddRow(RibbonPanel panel) {
			// Add row panel to panel
			var rowpanel = new RibbonRowPanel();
			rowpanel.ResizeStyle = RibbonItemResizeStyles.Shrink;
			panel.Source.Items.Add(rowpanel);
			return rowpanel;
		}

		public RibbonPanel AddPanel(string name) {
			// Create panel source
			var panelsource = new RibbonPanelSource();
			panelsource.Title = name;

			// Create panel
			var panel = new RibbonPanel();
			panel.Source = panelsource;

			tab.Panels.Add(panel);

			return panel;
		}

		public RibbonButton AddButton(BitmapImage smallimage, BitmapImage largeimage, string title, bool showtitle, Orientation orientation, RibbonItemSize size, string cmd) {

			var button = new RibbonButton();

			button.Text = title;
			button.LargeImage = largeimage;
			button.Image = smallimage;
			button.Orientation = orientation;
			button.Size = size;
			button.ShowText = showtitle;
			button.ShowImage = true;
			// Spaces become underscores: "My Tool" gives "PridaLorMy_ToolCLICK".
			button.Id = string.Format("PridaLor{0}CLICK", title.Replace(" ", "_"));

			// On click, AdskCommandHandler reads this string and sends it to the active document,
			// preceded by one cancel per running command.
			button.CommandParameter = cmd;
			button.CommandHandler = new AdskCommandHandler();
			button.ResizeStyle = Autodesk.Windows.RibbonItemResizeStyles.Shrink;
			return button;
		}

		public void AddButtonToPanel(RibbonPanel panel, RibbonButton btn) {
			panel.Source.Items.Add(btn);
		}
	}
}
