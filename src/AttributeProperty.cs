/*
 * An attribute usable on any target, constructed from a label string and a tip string.
 */
using System;

[AttributeUsage(AttributeTargets.All)]
public class AttributeProperty : Attribute
{
    public AttributeProperty(string label, string tip)
    {
    }
}
