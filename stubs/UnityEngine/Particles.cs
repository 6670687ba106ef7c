// Stand-in for Unity's ParticleSystem: state only, nothing is drawn. particleCount is the number emitted since
// the last Clear.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool loop = true;

        [NonSerialized] private bool _playing;
        [NonSerialized] private int _count;

        public bool isPlaying => _playing;
        public int particleCount => _count;

        public void Emit(int count)
        {
            _count += count;
        }

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
                system._playing = true;
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
                system._playing = false;
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
                system._count = 0;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
