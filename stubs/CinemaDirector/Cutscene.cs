// Stand-in for CinemaDirector.Cutscene (the Cinema Director asset is not here): nothing is animated; a cutscene plays
// for its duration in scaled time and then raises CutsceneFinished, or ends at once on Skip. It starts by itself when
// its object starts, as the CutsceneTrigger (StartMethod.OnStart) beside it does in the game's intro prefab.
using System;
using UnityEngine;

namespace CinemaDirector
{
    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

    public class CutsceneEventArgs : EventArgs
    {
    }

    public class Cutscene : MonoBehaviour
    {
        [SerializeField] private float duration = 5f;
        bool _playing, _finished;
        float _runningTime;

        public event CutsceneHandler CutsceneFinished;

        void Start()
        {
            if (!_playing && !_finished) Play();
        }

        public void Play()
        {
            if (_playing) return;
            _playing = true;
            _finished = false;
            _runningTime = 0f;
        }

        // Ends a cutscene that has not finished yet (playing or not started) and raises CutsceneFinished.
        public void Skip()
        {
            if (!_finished) Finish();
        }

        void Update()
        {
            if (!_playing) return;
            _runningTime += Time.deltaTime;
            if (_runningTime >= duration) Finish();
        }

        void Finish()
        {
            _playing = false;
            _finished = true;
            _runningTime = duration;
            if (CutsceneFinished != null) CutsceneFinished(this, new CutsceneEventArgs());
        }
    }
}
