using System;

/// <summary>
/// The path's editor drawing settings; nothing reads them at runtime.
/// </summary>
[Serializable]
public class CPC_Visual
{
}
