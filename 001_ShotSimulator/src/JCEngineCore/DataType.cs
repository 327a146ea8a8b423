/*
 * Three data kinds, EVENT, FUNCTION and METHOD, numbered 0 to 2.
 */
namespace JCEngineCore
{
    enum DataType { EVENT, FUNCTION, METHOD }
}
