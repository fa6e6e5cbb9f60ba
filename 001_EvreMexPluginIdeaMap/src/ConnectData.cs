using System.Drawing;

namespace EvreMex.Plugin.IdeaMap
{
	/// <summary>
	/// One end's record of a link: its arrow, line type, the sides it leaves and enters, and the
	/// line's points once routed.
	/// </summary>
	public class ConnectData{
		public bool arrow;
		public ConnectLineType linetype;
		public ConnectorOrientation ori_src;
		public ConnectorOrientation ori_dest;
		public Point[] linecashe;
	}
}
