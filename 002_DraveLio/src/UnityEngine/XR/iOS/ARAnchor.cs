namespace UnityEngine.XR.iOS {
	/// <summary>
	///   <para>ARKit-Anchor</para>
	/// </summary>
	public struct ARAnchor {
		/// <summary>
		///   <para>Identifier.</para>
		/// </summary>
		public string identifier;
		/// <summary>
		///   <para>Transform.</para>
		/// </summary>
		public Matrix4x4 transform;
	}
	
	/// <summary>
	/// The values are grouped by hundreds: 1xx covers configuration and sensor errors, and 200
	/// covers world tracking. The underlying type is long.
	/// </summary>
	public enum ARErrorCode : long {
		ARErrorCodeUnsupportedConfiguration = 100L,
		ARErrorCodeSensorUnavailable = 101L,
		ARErrorCodeSensorFailed = 102L,
		ARErrorCodeWorldTrackingFailed = 200L
	}
	
	/// <summary>
	///   <para>Frame查询信息帧的结构体</para>
	/// </summary>
	public struct ARFrame {
		public double timestamp;
		public System.IntPtr capturedImage;
		/// <summary>
		///   <para>ARKit相机的信息.</para>
		/// </summary>
		public ARCamera camera;
		
		/// <summary>
		/// This field is private, but it still occupies space in the struct's sequential layout.
		/// Removing or moving it changes the struct's size and the offsets of the fields after it.
		/// </summary>
		private ARLightEstimate lightEstimate;
	}
	
	/// <summary>
	///   <para>一个独立的结果命中测试。包括“位置”和“物体”生成的命中率。</para>
	/// </summary>
	public struct ARHitTestResult {
		/// <summary>
		///   <para>Type.</para>
		/// </summary>
		public ARHitTestResultType type;
		/// <summary>
		///   <para>Distance.</para>
		/// </summary>
		public double distance;
		/// <summary>
		///   <para>Local transform matrix.</para>
		/// </summary>
		public Matrix4x4 localTransform;
		/// <summary>
		///   <para>World transform matrix.</para>
		/// </summary>
		public Matrix4x4 worldTransform;
		/// <summary>
		///   <para>Anchor Id.</para>
		/// </summary>
		public string anchorIdentifier;
		/// <summary>
		///   <para>Is the result Valid.</para>
		/// </summary>
		public bool isValid;
	}
	
	/// <summary>
	///   <para>ARHitTestResultType列举了所有可能的相交试验的结果类型。</para>
	/// </summary>
	[global::System.Flags]
	public enum ARHitTestResultType : long {
		/// <summary>
		/// The values are single bits of a long, so types combine with OR. For example,
		/// FeaturePoint | ExistingPlane is 9. A result type may therefore carry more than one bit.
		/// </summary>
		ARHitTestResultTypeFeaturePoint = 1L,
		ARHitTestResultTypeEstimatedHorizontalPlane = 2L,
		ARHitTestResultTypeEstimatedVerticalPlane = 4L,
		ARHitTestResultTypeExistingPlane = 8L,
		ARHitTestResultTypeExistingPlaneUsingExtent = 16L,
		ARHitTestResultTypeExistingPlaneUsingGeometry = 32L
	}
	
	
	internal static class ARKitNativeLib {
		/// <summary>
		/// Because this is a const, its value is copied into every caller at compile time. Code in
		/// other assemblies keeps the old string until it is rebuilt.
		/// </summary>
		public const string Name = "swfa_arkit_unavailable";
	}
	
	/// <summary>
	///   <para>ARKit检测到环境光的数量级，以及光的方向估计。</para>
	/// </summary>
	public struct ARLightEstimate {
		/// <summary>
		///   <para>光强度位于周围环境。</para>
		/// </summary>
		public float ambientIntensity;
	}
	
	/// <summary>
	///   <para>平面锚的方向。</para>
	/// </summary>
	public enum ARPlaneAnchorAlignment : long {
		ARPlaneAnchorAlignmentHorizontal = 0L,
		ARPlaneAnchorAlignmentVertical = 1L
	}
	/// <summary>
	///   <para>一个二维点。</para>
	/// </summary>
	public struct ARPoint {
		/// <summary>
		///   <para>X坐标。</para>
		/// </summary>
		public double x;
		/// <summary>
		///   <para>Y坐标。</para>
		/// </summary>
		public double y;
	}
	
	public struct ARRect {
		public ARPoint origin;
		public ARSize size;
	}
	/// <summary>
	///   <para>尺寸</para>
	/// </summary>
	public struct ARSize {
		/// <summary>
		///   <para>Width.</para>
		/// </summary>
		public double width;
		/// <summary>
		///   <para>Height.</para>
		/// </summary>
		public double height;
	}
	
	public struct ARTextureHandles {
		public System.IntPtr textureY;
		public System.IntPtr textureCbCr;
	}
	
	/// <summary>
	///   <para>量化跟踪的质量。</para>
	/// </summary>
	public enum ARTrackingQuality : long {
		/// <summary>
		/// The numeric order is NotAvailable 0, Limited 1, Poor 2, Good 3. Range comparisons depend
		/// on this order, so members cannot be renumbered.
		/// </summary>
		ARTrackingQualityNotAvailable = 0L,
		ARTrackingQualityLimited = 1L,
		ARTrackingQualityPoor = 2L,
		ARTrackingQualityGood = 3L
	}
	
	/// <summary>
	///   <para>ARTrackingState - Tracking状态</para>
	/// </summary>
	public enum ARTrackingState {
		ARTrackingStateNotAvailable = 0,
		ARTrackingStateLimited = 1,
		ARTrackingStateNormal = 2
	}
	
	/// <summary>
	///   <para>ARTrackingState from - Tracking状态参数.</para>
	/// </summary>
	public enum ARTrackingStateReason {
		ARTrackingStateReasonNone = 0,
		ARTrackingStateReasonInitializing = 1,
		ARTrackingStateReasonExcessiveMotion = 2,
		ARTrackingStateReasonInsufficientFeatures = 3,
		ARTrackingStateReasonRelocalizing = 4
	}
	
	/// <summary>
	///   <para>ARKit 用户锚</para>
	/// </summary>
	public struct ARUserAnchor {
		/// <summary>
		///   <para>Identifier.</para>
		/// </summary>
		public string identifier;
		public Matrix4x4 transform;
	}
	
	public enum LightDataType {
		LightEstimate = 0,
		DirectionalLightEstimate = 1
	}
	
	/// <summary>
	///   <para>坐标生成的航向。</para>
	/// </summary>
	public enum UnityARAlignment {
		UnityARAlignmentGravity = 0,
		UnityARAlignmentGravityAndHeading = 1,
		UnityARAlignmentCamera = 2
	}
	
	/// <summary>
	///   <para>人脸网格</para>
	/// </summary>
	public struct UnityARFaceGeometry {
		/// <summary>
		/// Each count sits next to a pointer. Code that reads the buffer behind a pointer needs to
		/// use its count as the element count. A count of 0 leaves nothing to read.
		/// </summary>
		public int vertexCount;
		public System.IntPtr vertices;
		public int textureCoordinateCount;
		public System.IntPtr textureCoordinates;
		public int triangleCount;
		public System.IntPtr triangleIndices;
	}
	
	/// <summary>
	///   <para>一个完整的结果命中测试。</para>
	/// </summary>
	public struct UnityARHitTestResult {
		/// <summary>
		///   <para>Type.</para>
		/// </summary>
		public ARHitTestResultType type;
		/// <summary>
		///   <para>Distance.</para>
		/// </summary>
		public double distance;
		/// <summary>
		///   <para>Local transform matrix.</para>
		/// </summary>
		public Matrix4x4 localTransform;
		/// <summary>
		///   <para>World transform matrix.</para>
		/// </summary>
		public Matrix4x4 worldTransform;

		/// <summary>
		/// Unlike ARHitTestResult, the anchor is a raw pointer here rather than a string
		/// identifier.
		/// </summary>
		public System.IntPtr anchor;
		/// <summary>
		///   <para>Is the result Valid.</para>
		/// </summary>
		public bool isValid;
	}
	
	/// <summary>
	///   <para>图片锚.</para>
	/// </summary>
	public struct UnityARImageAnchorData {
		public System.IntPtr ptrIdentifier;
		public UnityARMatrix4x4 transform;
		public System.IntPtr referenceImageNamePtr;
		public float referenceImagePhysicalSize;
	}
	
	public enum UnityARPlaneDetection {
		/// <summary>
		/// HorizontalAndVertical is written out as 3, which equals Horizontal | Vertical. The enum
		/// is not marked [Flags], so other combinations have no name.
		/// </summary>
		None = 0,
		Horizontal = 1,
		Vertical = 2,
		HorizontalAndVertical = 3
	}
	
	/// <summary>
	///   <para>Plane Geometry.</para>
	/// </summary>
	public struct UnityARPlaneGeometry {
		public int vertexCount;
		public System.IntPtr vertices;
		public int textureCoordinateCount;
		public System.IntPtr textureCoordinates;
		public int triangleCount;
		public System.IntPtr triangleIndices;
		public int boundaryVertexCount;
		public System.IntPtr boundaryVertices;
	}
	
	public enum UnityARSessionRunOption {
		/// <summary>
		/// Both options are single bits, so OR-ing them gives 3, a value with no named member.
		/// </summary>
		ARSessionRunOptionResetTracking = 1,
		ARSessionRunOptionRemoveExistingAnchors = 2
	}
	
	/// <summary>
	///   <para>有关视频纹理的信息。</para>
	/// </summary>
	[global::System.Serializable]
	public struct UnityVideoParams {
		/// <summary>
		///   <para>Y 宽度.</para>
		/// </summary>
		public int yWidth;
		/// <summary>
		///   <para>Y 高度.</para>
		/// </summary>
		public int yHeight;

		public int screenOrientation;
		public float texCoordScale;
		public System.IntPtr cvPixelBufferPtr;
	}
	
	/// <summary>
	///   <para>每个视频信息.</para>
	/// </summary>
	public delegate void VideoFormatEnumerator(UnityARVideoFormat videoFormat);
}
