/*
 * Plain data holder for a castle's camp, camp level, blood and map id.
 */
namespace Bow.Data
{
	public class CastleInfo
	{
		public BattleCamp Camp;

		public int CampLevel;

		public int Blood;

		public int MapId;
	}
}
