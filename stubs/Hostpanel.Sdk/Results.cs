// Stand-in for the hosting panel's plug-in SDK (Hostpanel.Sdk), which ships with the panel program
// and is served by no registry: only the members this plug-in and its host use.
namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>What became of a verb.</summary>
public enum ResultKind
{
    Done = 1,
    AlreadyDone,
    Refused,
    NotFound,
    NotSupported,
}

/// <summary>The answer of a verb that yields a value: the value when done, the reason when refused.</summary>
public sealed record ValueResult<T, TReason>(ResultKind Kind, T? Value, TReason? Reason)
    where TReason : struct, Enum
{
    public static ValueResult<T, TReason> Done(T value) => new(ResultKind.Done, value, null);

    public static ValueResult<T, TReason> AlreadyDone(T value) => new(ResultKind.AlreadyDone, value, null);

    public static ValueResult<T, TReason> Refused(TReason reason) => new(ResultKind.Refused, default, reason);

    public static ValueResult<T, TReason> NotFound() => new(ResultKind.NotFound, default, null);

    public static ValueResult<T, TReason> NotSupported() => new(ResultKind.NotSupported, default, null);
}

/// <summary>The answer of a verb that yields no value.</summary>
public sealed record OperationResult<TReason>(ResultKind Kind, TReason? Reason)
    where TReason : struct, Enum
{
    public static OperationResult<TReason> Done() => new(ResultKind.Done, null);

    public static OperationResult<TReason> AlreadyDone() => new(ResultKind.AlreadyDone, null);

    public static OperationResult<TReason> Refused(TReason reason) => new(ResultKind.Refused, reason);

    public static OperationResult<TReason> NotFound() => new(ResultKind.NotFound, null);

    public static OperationResult<TReason> NotSupported() => new(ResultKind.NotSupported, null);
}
