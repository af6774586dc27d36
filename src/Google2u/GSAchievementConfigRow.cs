/*
 * Serializable achievement config row implementing IGoogle2uRow that carries no fields.
 */
using System;

namespace Google2u
{
    [Serializable]
    public class GSAchievementConfigRow : IGoogle2uRow {
        public GSAchievementConfigRow(string __ID, string __Value) { }
    }
}
