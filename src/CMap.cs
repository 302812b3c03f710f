/// <summary>
/// Declares contracts for getting a value slot, checking, reading or invalidating its value, and
/// resetting.
/// </summary>
internal interface IStateProvider
{
    IValueSlot GetState();
}

internal interface IResettable
{
    void Reset();
}

internal interface IValueSlot
{
    bool HasValue();

    object GetValue();

    void Invalidate();
}
