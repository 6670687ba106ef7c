// Stand-in for Unity's ParticleSystem: state only, nothing is drawn. particleCount is the number emitted since
// the last Clear.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool loop = true;

        [NonSerialized] private int _count;

        public int particleCount => _count;

        public void Emit(int count)
        {
            _count += count;
        }

        public void Play()
        {
        }

        public void Stop(bool withChildren = true)
        {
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
