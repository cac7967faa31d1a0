/*
 * Declares InitUI and a lookup from a path string to a GameObject.
 */
using UnityEngine;

namespace GarlaLia
{
    /// <summary>
    /// 界面初始化接口
    /// </summary>
    public interface InitUiInterface
    {
        void InitUI();

        GameObject GetBtnObj(string btn_path);
    }
}
