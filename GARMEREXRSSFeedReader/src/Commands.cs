/*
 * Declares the application's routed commands as shared static instances, so menus, buttons and key
 * gestures can point at the same objects. A command does nothing until a CommandBinding for it
 * sits in the routed path of the element that invokes it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace GARMEREX.RSSFeedReader
{
	public class Commands
	{
		public static RoutedCommand ImportSettingsCommand = new RoutedCommand("ImportSettings", typeof(MainApplication));
		public static RoutedCommand ExportSettingsCommand = new RoutedCommand("ExportSettings", typeof(MainApplication));
		public static RoutedCommand ExitCommand = new RoutedCommand("Exit", typeof(MainApplication));
		public static RoutedCommand AddFeedCommand = new RoutedCommand("AddFeed", typeof(AddFeedUc));
		/// <summary>
		/// The first argument becomes the command's Name, so this reports "AutoAddFeed", not the
		/// field name.
		/// </summary>
		public static RoutedCommand AutoAddFeedUriCommand = new RoutedCommand("AutoAddFeed", typeof(AddFeedUc));
		public static RoutedCommand DeleteAllChannelFeeds = new RoutedCommand("DeleteAllChannelFeeds", typeof(MainApplication));
		public static RoutedCommand ReloadAllItemFeeds = new RoutedCommand("ReloadAllItemFeeds", typeof(MainApplication));
	}
}
