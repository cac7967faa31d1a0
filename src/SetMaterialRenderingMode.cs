using UnityEngine;

/// <summary>
/// 材质渲染模式设置
/// </summary>
public class SetMaterialRenderingMode : MonoBehaviour
{
}
