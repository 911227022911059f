/// <summary>
/// 所有鼠标/触摸事件接口（ISCO_MouseDown、ISCO_MouseDrag、ISCO_MouseUp 等）的共同基类
/// </summary>
public interface ISCO_MouseEvent
{
}
