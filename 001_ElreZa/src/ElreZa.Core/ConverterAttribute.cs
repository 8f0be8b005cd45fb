/*
 * Attribute that holds one Type, passed to its constructor and exposed as ConverterType.
 */
using System;

public class ConverterAttribute : Attribute
{
    private readonly Type converterType;
    public ConverterAttribute(Type type)
    {
        this.converterType = type;
    }
    public Type ConverterType => this.converterType;
}
