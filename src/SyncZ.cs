using UnityEngine;

/// <summary>
/// 标记需要按 y 同步深度和缩放的物体（基地的城墙），由 GTower.SyncZ 处理
/// </summary>
public class SyncZ : MonoBehaviour
{
}
