/*
 * Delegates that convert an input to a value: object to object internally, and TJson to TValue
 * publicly.
 */
using System;

namespace LitJson
{
    internal delegate Object ImporterFunc(Object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
