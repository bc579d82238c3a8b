/*
 * Declares shared paint types: an identity comparison between identifiers, adjustment and blend
 * mode enums, and progress reports, where the layer report also carries its resulting layer.
 */
namespace Valkyrie.VPaint {
	public interface IVPaintIdentifier {
		bool IsEqualTo(IVPaintIdentifier obj);
	}
	
	public enum VPaintActionType {
		HueShift,
		Saturation,
		Brightness,
		OpacityAdjustment,
		Contrast,
		TintColor
	}
	
	public enum VPaintBlendMode {
		Opaque,
		Additive,
		Multiply,
		Overlay
	}
	public struct VPaintLayerProgress {
		public float progress;
		public string message;
		public VPaintLayer result;
	}
	public struct VPaintProgress {
		public float progress;
		public string message;
	}
}
