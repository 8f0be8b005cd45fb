/*
 * Marker attribute with no members and no data of its own.
 */
using System;

public class OmitAttribute : Attribute
{

}
