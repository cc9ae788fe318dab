/*
 * Fills the help window's area with online help links read from OnlineHelpXML.xml in the program's
 * base directory, replacing a shared static list on each FillArea call. Each category becomes a
 * CategoryView and each item an ItemView whose button Tag holds the item name. A click looks that
 * name up in the current list.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace MelriRex.HelpResources.OnlineHelp
{
	public static class OnlineHelp
	{
		private static OnlineHelpList _listOfOnlineHelp = new OnlineHelpList();

		#region STATIC METHODS

		public static void FillArea(HelpResources helpResources)
		{
			LoadHelp();
			helpResources.AreaName.Text = _listOfOnlineHelp.Name;
			foreach (var category in _listOfOnlineHelp.Categories)
			{
				var categoryView = new CategoryView { CategoryName = { Text = category.Name }, Tag = _listOfOnlineHelp.Name };
				helpResources.AreaPanel.Children.Add(categoryView);
				foreach (var itemView in category.OnlineHelpItems.Select(item => new ItemView
				{
					NameTextBlock = { Text = item.Name },
					Action = { Content = _listOfOnlineHelp.Action, Tag = item.Name }
				}))
				{
					itemView.Action.Click += delegate { StartOnlineHelp((string)itemView.Action.Tag); };
					categoryView.Items.Children.Add(itemView);
				}
			}
		}

		private static void LoadHelp()
		{
			// A missing or malformed file makes XmlReader or Deserialize throw out of FillArea.
			using (XmlReader xmlReader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OnlineHelpXML.xml")))
			{
				var serializer = new XmlSerializer(typeof(OnlineHelpList));
				_listOfOnlineHelp = (OnlineHelpList)serializer.Deserialize(xmlReader);
			}
		}

		private static void StartOnlineHelp(string onlineHelpName)
		{
			OnlineHelpSelect(onlineHelpName);
		}

		private static void OnlineHelpSelect(string onlineHelpName)
		{
			OnlineHelpItem onlineHelpItem;
			foreach (var category in _listOfOnlineHelp.Categories)
			{
				// Every category is searched, and each match starts its Link as given through
				// Process.Start.
				onlineHelpItem = category.OnlineHelpItems.FirstOrDefault(x => x.Name == onlineHelpName);
				if (onlineHelpItem == null) continue;
				Process.Start(onlineHelpItem.Link);
			}
		}
		#endregion
	}
}
