/*
 * Declares a parameterless settings-changed callback, Box and Sphere shapes, three mask brush
 * modes, and a manager-name interface.
 */
using UnityEngine;

namespace VolumetricFogAndMist2 {
    public delegate void OnSettingsChanged();

	public enum VolumetricFogShape {
		Box,
		Sphere
	}

    public enum MASK_TEXTURE_BRUSH_MODE {
        AddFog,
        RemoveFog,
        ColorFog
    }

    public interface IVolumetricFogManager {
        string managerName { get; }
    }

}
