using System;

public class ArrayHolder
{
	private readonly Array array;

	public Array Array => array;

	public ArrayHolder(Array items)
	{
		array = items;
	}
}
