// Stand-in for UnityEngine.Renderer: draws nothing; keeps its materials (instanced per renderer on first .material/.materials read) and sorting values.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // The material slots; Instantiate gives the copy its own slots (same shared materials, no instances yet).
        sealed class Slots : ICloneOnInstantiate
        {
            public Material[] materials = Array.Empty<Material>();
            public bool[] owned = Array.Empty<bool>();

            public object CloneForInstantiate() => new Slots { materials = (Material[])materials.Clone(), owned = new bool[materials.Length] };
        }

        Slots slots = new Slots();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>This renderer's own copy of its first material, made on first read (a fresh one when it had none).</summary>
        public Material material
        {
            get
            {
                if (slots.materials.Length == 0) SetSlot(0, null);
                Instance(0);
                return slots.materials[0];
            }
            set => SetSlot(0, value);
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.materials.Length; i++) Instance(i);
                return (Material[])slots.materials.Clone();
            }
            set
            {
                slots.materials = value != null ? (Material[])value.Clone() : Array.Empty<Material>();
                slots.owned = new bool[slots.materials.Length];
            }
        }

        void SetSlot(int index, Material value)
        {
            if (slots.materials.Length <= index)
            {
                Array.Resize(ref slots.materials, index + 1);
                Array.Resize(ref slots.owned, index + 1);
            }
            slots.materials[index] = value;
            slots.owned[index] = false;
        }

        void Instance(int index)
        {
            if (slots.owned[index]) return;
            var source = slots.materials[index];
            slots.materials[index] = source != null
                ? new Material(source) { name = source.name + " (Instance)" }
                : new Material { name = "Default-Material (Instance)" };
            slots.owned[index] = true;
        }
    }
}
