/*
 * Holds a word with two short values, which start as null and -1, and prints all three separated
 * by spaces.
 */
using System;
using System.Windows.Forms;

namespace UyghurEditPP
{
    public class NamzatQelip
    {
        public String soz = null;
        public short tekrar = -1;
        public short ariliq = -1;

        public override string ToString()
        {
            return soz +" "+ tekrar +" "+ariliq;
        }

    }
}
