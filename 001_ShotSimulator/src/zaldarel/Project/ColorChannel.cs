/*
 * Three color channels, Red, Green and Blue, numbered 0 to 2.
 */
namespace zaldarel.Project
{
    public enum ColorChannel { Red, Green, Blue }
}
