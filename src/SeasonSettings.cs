/*
 * A settings asset listing seasons by calendar date ranges, each with pairs of meshes to swap
 * while that season is active. The active season is the first listed entry whose range contains
 * today's local date. HasReplacementVaryingMesh looks up a replacement only in that season.
 */
using System;
using System.Collections.Generic;
using THUtils;
using UnityEngine;

public class SeasonSettings : ScriptableSingleton<SeasonSettings>
{
    public enum Season
    {
        Spring,
        Summer,
        Autumn,
        Winter
    }

    [Serializable]
    public class SeasonSetup
    {
        public Season Season;
        public int StartMonth = 1;
        public int StartDay = 1;
        public int EndMonth = 12;
        public int EndDay = 31;
        public List<VaryingMeshReplacement> VaryingMeshReplacements = new List<VaryingMeshReplacement>();

        // the range may run over the new year (e.g. December to February)
        public bool Contains(DateTime date)
        {
            // Dates compare as month*100+day, so March 5 becomes 305. The year is ignored, so a
            // range repeats every year.
            int day = date.Month * 100 + date.Day;
            int start = StartMonth * 100 + StartDay;
            int end = EndMonth * 100 + EndDay;
            // Example: Dec 1 to Feb 28 gives start 1201 and end 228. Because start > end, a date
            // matches when it is at or after 1201 or at or before 228. Jan 10 (110) matches; Mar 1
            // (301) does not.
            return start <= end ? day >= start && day <= end : day >= start || day <= end;
        }
    }

    [Serializable]
    public class VaryingMeshReplacement
    {
        public VaryingLengthMesh Original;
        public VaryingLengthMesh Replacement;
    }

    [SerializeField]
    private List<SeasonSetup> _seasons = new List<SeasonSetup>();

    public SeasonSetup ActiveSeason
    {
        get
        {
            DateTime today = DateTime.Now;
            // Overlapping ranges resolve to the earliest entry in the list; the property is null
            // when no range contains today.
            for (int i = 0; i < _seasons.Count; i++)
            {
                if (_seasons[i].Contains(today))
                {
                    return _seasons[i];
                }
            }

            return null;
        }
    }

    public bool HasReplacementVaryingMesh(VaryingLengthMesh mesh, out VaryingLengthMesh replacement)
    {
        replacement = null;
        SeasonSetup season = ActiveSeason;
        if (season == null)
        {
            return false;
        }

        for (int i = 0; i < season.VaryingMeshReplacements.Count; i++)
        {
            VaryingMeshReplacement meshReplacement = season.VaryingMeshReplacements[i];
            // Entries with no replacement, or that map a mesh to itself, are skipped; the first
            // matching entry wins.
            if (meshReplacement.Original == mesh && meshReplacement.Replacement != null && meshReplacement.Replacement != mesh)
            {
                replacement = meshReplacement.Replacement;
                return true;
            }
        }

        return false;
    }
}
