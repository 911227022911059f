/// <summary>
/// Shared declarations with no behaviour of their own. The value-type tags skip numbers (1 to 5,
/// then 8, 10, 16, 18 and 32), so any lookup must use the explicit value and not the ordinal
/// position. The other types are a download callback delegate and small contracts: conversion to
/// and from BonValue, name-keyed value access, pooling, static role reset, pointer-event handlers
/// and state-machine states.
/// </summary>
public enum BonValueType
{
    Double = 1,
    String = 2,
    Document = 3,
    Array = 4,
    Binary = 5,
    Boolean = 8,
    Null = 10,
    Int = 16,
    Long = 18,
    Float = 32,
}

public enum DLCType
{
    Static = 0,
    Dynamic = 1,
}

public delegate void FileDownloadCallback(FileDownloadContext ctx);

public enum FileDownloadType
{
    Binary = 0,
    Texture = 1,
}

public interface IBon
{
    BonValue ToBon();
    void FromBon(BonValue bonValue);
}

public interface IFastGetSet
{
    void FastSetValue(string name, object value);
    object FastGetValue(string name);
}

public interface IPoolableObj
{
    void Release();
}

public interface IRoleStatic
{
    void AddToHolder();
    void Reset();
}

/// <summary>
/// Each pointer contract derives from ISCO_MouseEvent and adds one callback, so a component
/// implements only the events it handles.
/// </summary>
public interface ISCO_Click : ISCO_MouseEvent
{
    void OnClicked(TouchData touchData);
}

public interface ISCO_MouseDown : ISCO_MouseEvent
{
    void OnMouseDown(TouchData touchData);
}

public interface ISCO_MouseDrag : ISCO_MouseEvent
{
    void OnMouseDrag(TouchData touchData);
}

public interface ISCO_MouseDragStart : ISCO_MouseEvent
{
    void OnMouseDragStart(TouchData touchData);
}

/// <summary>
/// Unlike the other pointer callbacks, hold also receives a float time alongside the touch data.
/// </summary>
public interface ISCO_MouseHold : ISCO_MouseEvent
{
    void OnMouseHold(TouchData touchData, float time);
}

public interface ISCO_MouseUp : ISCO_MouseEvent
{
    void OnMouseUp(TouchData touchData);
}

public interface ISCO_Sync
{
    void Sync();
}


public interface ISimpleStateMachineStateBehaviour
{
    void OnEnter();
    void OnExit();
    void OnUpdate();
    void OnFixedUpdate();
}
