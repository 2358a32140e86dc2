/*
 * Mutable struct holding the player's progress and amoeba stats. The constructor draws a seed and
 * a fill colour from the given Random and sets the starting values: 50 amoebas of health 50, 1000
 * of 1000 ammo, one unlocked stage, and eight-slot unlock and completion arrays.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Amoeba
{
    /// <summary>
    /// Copies of this struct get their own value fields but share AmoebaHealths, UnlockedHard and
    /// CompletedDifficulties, since those are references.
    /// </summary>
    public struct Player
    {
        /// <summary>
        /// The constructor adds one entry of 50 for each of the Ameobas starting amoebas.
        /// </summary>
        public List<float> AmoebaHealths;
        public float AmoebaHealth, AmoebaAtkStrength, AmoebaAtkRange, AmoebaSpeed, AmoebaDefense, AmoebaFiringSpeed, AmoebaFiringPower;
        public int UsableCircles, ColonyCircs;
        public bool AmoebaGenerator;
        public int Ameobas;
        public bool RangedAmoebaGenerator;
        public int RangedAmoebas;
        public int Ammo, MaxAmmo;
        public bool ColonyHealingAura;
        public int ColonyHealingRate;
        public bool ColonyPoisonField;
        public int ColonyPoisonRate;
        public int FinalLevel;
        public bool HasColony;
        public int AmoebaSeed;
        public Color FillColor;
        public int CondensedLightPhotons;
        public int UnlockedStages;
        public bool[] UnlockedHard;
        public int[] CompletedDifficulties;

        public Player(Random random)
        {
            // The same seeded Random gives the same seed and colour only while the Next calls stay
            // in this order.
            AmoebaSeed = random.Next();
            // One channel chosen by brightChannel is bright (200-254) and the others muted (40-135), so the
            // fill colour always leans toward red, green or blue.
            int brightChannel = random.Next(0, 3);
            int red = random.Next(40, 136);
            int green = random.Next(40, 136);
            int blue = random.Next(40, 136);
            if (brightChannel == 0)
                red = random.Next(200, 255);
            else if (brightChannel == 1)
                green = random.Next(200, 255);
            else
                blue = random.Next(200, 255);

            // Alpha is 196-255 of 255, about 0.77 to 1, so the fill is never far from opaque.
            FillColor = new Color(red / 255f, green / 255f, blue / 255f, random.Next(196, 256) / 255f);
            UnlockedStages = 1;
            UnlockedHard = new bool[8];
            CompletedDifficulties = new int[8];
            Ameobas = 50;
            AmoebaHealths = new List<float>();
            for (int i = 0; i < Ameobas; i++)
                AmoebaHealths.Add(50);
            CondensedLightPhotons = 0;
            RangedAmoebas = 0;
            AmoebaHealth = 50;
            AmoebaAtkRange = 200;
            AmoebaSpeed = 1.6f;
            AmoebaDefense = 2;
            AmoebaAtkStrength = 1;
            AmoebaFiringPower = 5;
            AmoebaFiringSpeed = 30;
            ColonyCircs = 0;
            AmoebaGenerator = false;
            RangedAmoebaGenerator = false;
            ColonyHealingAura = false;
            ColonyPoisonField = false;
            ColonyHealingRate = 1;
            ColonyPoisonRate = 1;
            UsableCircles = 0;
            FinalLevel = 0;
            HasColony = false;
            MaxAmmo = 1000;
            Ammo = 1000;
        }
    }
}
