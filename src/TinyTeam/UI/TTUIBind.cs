/*
 * Sets TTUIPage's synchronous loader to Resources.Load once; later Bind calls do nothing.
 */
using TinyTeam.UI;
using UnityEngine;
namespace TinyTeam.UI
{
	public class TTUIBind : MonoBehaviour
	{
		static bool isBind = false;
		public static void Bind()
		{
			if (!isBind)
			{
				isBind = true;
				TTUIPage.delegateSyncLoadUI = Resources.Load;
			}
		}
	}

}
