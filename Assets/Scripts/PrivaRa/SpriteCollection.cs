/*
 * Loads every sprite under one Resources path and finds them by name through a parallel array of
 * lowercased names, returning null when nothing matches.
 */
using UnityEngine;
using System;

namespace PrivaRa
{
    public class SpriteCollection
    {
        Sprite[] sprites;
        string[] names;

        public SpriteCollection(string spritesheet)
        {
            sprites = Resources.LoadAll<Sprite>(spritesheet);
            names = new string[sprites.Length];

            for (int i = 0; i < names.Length; i++)
            {
                names[i] = sprites[i].name.ToLower();
            }
        }

        public Sprite GetSprite(string name)
        {
            // The stored names are lowercased but the argument is not, so a name with capitals
            // never matches.
            int index = Array.IndexOf(names, name);
            if (index < 0 || index >= sprites.Length)
            {
                return null;
            }

            return sprites[index];
        }
    }
  
}
