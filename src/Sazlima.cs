using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UyghurEditPP
{
    /// <summary>
    /// Programma tengshekliri; sanliq qisquchtiki bir JSON hojjette DynaJson arqiliq saqlinidu.
    /// Hojjet yoq yaki buzuq bolsa hemmisi könüklük qimmette qalidu.
    /// </summary>
    public class Sazlima
    {
        /// <summary>Uslub achquchi yaki "windows" (Windows ning qoyuq/yoruq rejimi).</summary>
        public string Tema = "windows";
        public string Til = "uey";
        public string FontIsmi = "UKIJ Tuz";
        public float FontChongluqi = 14;
        public bool TamamlashAktip = true;
        public bool TuzitishAktip = true;
        public int NamzatSani = 5;
        public int Kechikish = 110;
        public bool AptoSaqla = true;
        public bool Sessiye = true;
        /// <summary>Chiqqanda échiq betler: hojjet yoli yaki saqlanmighan betning zapas yoli.</summary>
        public string[] SessiyeBetliri = new string[0];
        /// <summary>"uey" ereb yéziqi, "uly" Latin yéziqi, "" imla tekshürmeydu.</summary>
        public string ImlaYeziq = "uey";
        /// <summary>KartTengshiki.Serialize() tékisti; null = könüklük.</summary>
        public string KartKorunushi;
        public List<string> KartUslubliri = new List<string>();
        /// <summary>Yéngilash uchurining adrési; bosh bolsa tekshürülmeydu.</summary>
        public string YengilashAdresi = "";

        /// <summary>Hojjettin oquydu; yoq yaki buzuq bolsa könüklük tengshek.</summary>
        public static Sazlima Oqu(string hojjet)
        {
            Sazlima s = new Sazlima();
            try
            {
                dynamic j = DynaJson.Parse(File.ReadAllText(hojjet));
                foreach (FieldInfo f in typeof(Sazlima).GetFields())
                    if (j.IsDefined(f.Name) && j[f.Name] != null) f.SetValue(s, Ayla(j[f.Name], f.FieldType));
                return s;
            }
            catch (Exception)
            {
                return new Sazlima();
            }
        }

        private static object Ayla(dynamic q, Type t)
        {
            if (t == typeof(string)) return (string)q;
            if (t == typeof(bool)) return (bool)q;
            if (t == typeof(int)) return (int)q;
            if (t == typeof(float)) return (float)(double)q;
            if (t == typeof(string[])) return (string[])q;
            return new List<string>((string[])q);
        }

        public void Saqla(string hojjet)
        {
            string json = DynaJson.Serialize(this);
            BookProject.AtomicWrite(hojjet, yol => File.WriteAllText(yol, json));
        }
    }
}
