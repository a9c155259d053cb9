/*
 * Maps string keys to items; the dictionary starts null, since nothing here creates it.
 */
using System.Collections.Generic;
using SelsaVik.Objects;

namespace SelsaVik.PaperDolls
{
    class Equipment
    {
        public Dictionary<string, Item> equipment;
    }
}
