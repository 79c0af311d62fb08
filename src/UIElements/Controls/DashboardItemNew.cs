using System.Windows.Controls;

namespace MelsaRa.Defrag.Launcher.WinApp.UIElements.Controls
{
	/// <summary>
	/// One tile of the dashboard; its content holds the tile's buttons and links.
	/// </summary>
	public class DashboardItemNew : ContentControl
	{
	}
}
