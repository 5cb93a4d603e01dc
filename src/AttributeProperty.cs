using System;

[AttributeUsage(AttributeTargets.All)]
public class AttributeProperty : Attribute
{
    public string label;
    public string tip;

    public AttributeProperty(string label, string tip)
    {
        this.label = label;
        this.tip = tip;
    }
}
