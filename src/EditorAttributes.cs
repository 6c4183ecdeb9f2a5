using System;

/// <summary>
/// Level editor attributes: a field's caption, fields the editor leaves out, fixed-size arrays and
/// the editor's cache sizes.
/// </summary>
public class StaticCaptionAttribute : Attribute {
    public string Caption;
    public StaticCaptionAttribute(string caption) { Caption = caption; }
}

public class OmitAttribute : Attribute { }

public class FixedArrayAttribute : Attribute { }

public class CacheSizeAttribute : Attribute {
    public int Size;
    public CacheSizeAttribute(int size) { Size = size; }
}

public class CacheArrayAttribute : Attribute {
    public int Size;
    public CacheArrayAttribute(int size) { Size = size; }
}
