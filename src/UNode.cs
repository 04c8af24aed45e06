/*
 * A serializable node holding one character, a short count and two UNode links.
 */
using System;

namespace UyghurEditPP
{
    [Serializable]
    public class UNode
    {
        public char mHerp = '\0';
        public short mFreq = 0;
        public UNode mNext = null;
        public UNode mAlter = null;
    }
}
