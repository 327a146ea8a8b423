/*
 * Module contract: an IEnumerator-returning LoadCSV that takes a file name and callback, plus
 * SaveData for line arrays.
 */
using System;
using System.Collections;

namespace WildAttack
{
    public interface IModule
    {
        IEnumerator LoadCSV(string fileName, Action callback);
        void SaveData(string[] lineArr);
    }
}
