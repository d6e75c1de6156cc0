/*
 * An attribute that carries no data; its constructor ignores the given Type.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
  public MonoPInvokeCallbackAttribute(Type type) { }
}
