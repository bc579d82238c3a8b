namespace Org.BouncyCastle.Crypto.Tls {
	/// <summary>
	/// Both methods take the stream that receives the result and return a stream to write into. For
	/// Decompress the parameter is still the output side, not the compressed input.
	/// </summary>
	public interface TlsCompression {
		System.IO.Stream Compress(System.IO.Stream output);

		System.IO.Stream Decompress(System.IO.Stream output);
	}
	public interface TlsCredentials {
		Certificate Certificate { get; }
	}
	/// <summary>Interface for credentials.</summary>
	public interface TlsEncryptionCredentials : TlsCredentials {
		/// <summary>
		/// The result is the raw pre-master secret. It feeds directly into key derivation.
		/// </summary>
		byte[] DecryptPreMasterSecret(byte[] encryptedPreMasterSecret);
	}
	/// <summary>Temporary Holder for all information that must be persisted to resume a session.</summary>
	public interface TlsSession {
		byte[] SessionID { get; }
		bool IsResumable { get; }
		/// <summary>Export the necessary info that is required to persist this session
		/// or to create new <see cref="T:Org.BouncyCastle.Crypto.Tls.TlsSession" /> instances that can be used to resume this session.</summary>
		/// <seealso cref="T:Org.BouncyCastle.Crypto.Tls.SessionParameters" />
		/// <returns>a snapshot of the <see cref="T:Org.BouncyCastle.Crypto.Tls.SessionParameters" />.</returns>
		SessionParameters ExportSessionParameters();
		/// <summary>
		/// After this call the session is no longer resumable, so IsResumable reports false.
		/// </summary>
		void Invalidate();
	}
	public interface TlsSignerCredentials : TlsCredentials {
		SignatureAndHashAlgorithm SignatureAndHashAlgorithm {
			get;
		}
		/// <summary>
		/// The hash must already be computed with the algorithm that SignatureAndHashAlgorithm
		/// names. This method only signs it.
		/// </summary>
		byte[] GenerateCertificateSignature(byte[] hash);
	}
}

namespace Org.BouncyCastle.Math.EC {
	public interface ECPointMap {
		ECPoint Map(ECPoint p);
	}
}

namespace Org.BouncyCastle.Math.EC.Endo {
	public interface ECEndomorphism {
		ECPointMap PointMap { get; }
		/// <summary>
		/// When this is false, a multiplier is expected to skip the point map, because applying it
		/// would cost more than it saves.
		/// </summary>
		bool HasEfficientPointMap { get; }
	}
	public interface GlvEndomorphism : ECEndomorphism {
		/// <summary>
		/// This splits k into smaller scalars. For the GLV method that means k1 and k2 with k ≡ k1
		/// + k2·λ (mod n), where λ is the endomorphism's eigenvalue. Multiplying with both halves
		/// is faster than multiplying with k directly.
		/// </summary>
		BigInteger[] DecomposeScalar(BigInteger k);
	}
}

namespace Org.BouncyCastle.Math.EC.Multiplier {
	public interface ECMultiplier {
		/// <summary>Multiplies the <see cref="T:Org.BouncyCastle.Math.EC.ECPoint" /> <c>p</c> by <c>k</c>, i.e.
		/// <c>p</c> is added <c>k</c> times to itself.</summary>
		/// <param name="p">The <see cref="T:Org.BouncyCastle.Math.EC.ECPoint" /> to be multiplied.</param>
		/// <param name="k">The factor by which <c>p</c> is multiplied.</param>
		/// <returns><c>p</c> multiplied by <c>k</c>.</returns>
		ECPoint Multiply(ECPoint p, BigInteger k);
	}
}

namespace Org.BouncyCastle.Math.Field {
	/// <remarks>
	/// A finite field that is an extension field of its subfield.
	/// </remarks>
	public interface IExtensionField : IFiniteField {
		/// <returns>
		/// The subfield of which this field is an extension of.
		/// </returns>
		IFiniteField Subfield { get; }
		/// <returns>
		/// The degree of this field, which is the number of time the
		/// subfield is extended.
		/// </returns>
		int Degree { get; }
	}
	public interface IFiniteField {
		BigInteger Characteristic { get; }
		/// <summary>
		/// A prime field has dimension 1. For GF(2^m) over GF(2), the dimension is m.
		/// </summary>
		int Dimension { get; }
	}
	public interface IPolynomial {
		int Degree { get; }
		/// <summary>
		/// This lists the exponents of the nonzero terms. For x^3 + x + 1 it gives 0, 1 and 3.
		/// </summary>
		int[] GetExponentsPresent();
	}
	public interface IPolynomialExtensionField : IExtensionField, IFiniteField {
		IPolynomial MinimalPolynomial { get; }
	}
}

namespace Org.BouncyCastle.Utilities {
	public interface IMemoable {
		/// <summary>
		/// Copy returns a separate object holding the current state. Reset loads the state of
		/// another instance back into this one, so callers can save and restore a running
		/// computation.
		/// </summary>
		IMemoable Copy();
		void Reset(IMemoable other);
	}
}

namespace Org.BouncyCastle.Utilities.Encoders {
	public interface IEncoder {
		/// <summary>
		/// Each method returns the number of bytes written to outStream, not the number of bytes
		/// read from the input.
		/// </summary>
		int Encode(byte[] data, int off, int length, System.IO.Stream outStream);
		int Decode(byte[] data, int off, int length, System.IO.Stream outStream);
		int DecodeString(string data, System.IO.Stream outStream);
	}
}

namespace Org.BouncyCastle.Utilities.IO.Pem {
	/// <summary>
	/// An Object that can be used with the PemWriter.
	/// </summary>
	public interface PemObjectGenerator {
		/// <returns>
		/// A PemObject containing base 64 encoded data ready for writing.
		/// </returns>
		/// <exception cref="T:Org.BouncyCastle.Utilities.IO.Pem.PemGenerationException"></exception>
		PemObject Generate();
	}
}

namespace Org.BouncyCastle.X509 {
	public interface IX509Extension {
		Org.BouncyCastle.Utilities.Collections.ISet GetCriticalExtensionOids();
		Org.BouncyCastle.Utilities.Collections.ISet GetNonCriticalExtensionOids();
		[System.Obsolete("Use version taking a DerObjectIdentifier instead")]
		Org.BouncyCastle.Asn1.Asn1OctetString GetExtensionValue(string oid);
		Org.BouncyCastle.Asn1.Asn1OctetString GetExtensionValue(Org.BouncyCastle.Asn1.DerObjectIdentifier oid);
	}
}


namespace PlatformSupport.Collections.ObjectModel {
	/// <summary>
	/// The event uses the NotifyCollectionChangedEventHandler declared in this namespace. An
	/// identical delegate in PlatformSupport.Collections.Specialized is a separate type, so a
	/// handler of that type cannot be subscribed here without wrapping it.
	/// </summary>
	public interface INotifyCollectionChanged {
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}
	
	// Notify the system that a collection has changed.
	public delegate void NotifyCollectionChangedEventHandler(object sender, PlatformSupport.Collections.Specialized.NotifyCollectionChangedEventArgs e);
}

namespace PlatformSupport.Collections.Specialized {
	public enum NotifyCollectionChangedAction {
		// One or more items have been added to the collection.
		Add = 0,
		// One or more items have been removed from the collection.
		Remove = 1,
		// One or more items have been changed in the collection.
		Replace = 2,
		// One or more items have been moved in the collection.
		Move = 3,
		// The contents of the collection have changed dramatically.
		Reset = 4
	}
	// Notify the system that a collection has changed.
	public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}

namespace ShopUI {
	/// <summary> 상점 가능 페이지 타입 </summary>
	public enum ShopPage {
		/// <summary>
		/// None is -1, so it lies outside the range of real pages. The pages after Recommend number
		/// themselves: Package 1, Card 2, Pack 3, Mileage 4. Inserting or reordering a member
		/// shifts every later value, and any stored or transmitted page number will then point at a
		/// different page.
		/// </summary>
		None = -1,
		Recommend = 0,
		// 권장
		Package,
		// 패키지
		Card,
		// 카드
		Pack,
		// 팩
		Mileage // 마일리지
	}
	
	/// <summary>
	/// 특별 보정표
	/// </summary>
	public struct SpecificCorrectionChart {
		/// <summary> 보정표 시작시간 </summary>
		public long BeginTime;
		
		/// <summary> 보정표 종료시간</summary>
		public long EndTime;
		
		/// <summary> 보정표 데이터</summary>
		public WWWResponse.Shop.SpecificCorrection.UpdateChartList chartInfo;
	}
}

namespace Tile {
	public interface IIterator {
		Coord Value { get; }
		void Init(Coord _start, int _index, Map map);
		bool Next();
	}
	
	/// <summary>
	///   <para>Position Enum</para>
	/// </summary>
	public enum PositionEnum {
		//! World 위치 타입
		WORLD,
		//! UI 위치 타입
		SCREEN
	}
	
	/// <summary>
	///   <para>Tile Search Enum</para>
	/// </summary>
	[global::System.Flags]
	public enum SearchEnum {
		//! None
		NONE = 0,
		//! 지형
		BITMAP = 1,
		//! 유닛
		UNIT = 2,
		//! 건물
		STRUCTURE = 4,
		//! Tower 영력
		TOWERAREA = 8,
		//! TERRAIN
		TERRAIN = 16
	}
}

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

namespace Valkyrie.VPaint {
	public interface IVPaintIdentifier {
		bool IsEqualTo(IVPaintIdentifier obj);
	}
	
	public enum VPaintActionType {
		/// <summary>
		/// The values are implicit, from HueShift 0 to TintColor 5. Reordering members changes the
		/// meaning of any stored numeric value.
		/// </summary>
		HueShift,
		Saturation,
		Brightness,
		OpacityAdjustment,
		Contrast,
		TintColor
	}
	
	public enum VPaintBlendMode {
		/// <summary>
		/// The values are implicit, from Opaque 0 to Overlay 3. Stored values depend on this order.
		/// </summary>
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

namespace WWWResponse {
	/// <summary>
	/// Unity's JsonUtility matches serializable fields by name. Renaming a field, or changing its
	/// case, leaves it at its default value after parsing.
	/// </summary>
	[global::System.Serializable]
	public struct BilligNMLogData {
		public int goods_id;
		public string tid;
		public string market_tid;
		public long gold;
		public long cash;
		public long mileage;
		/// <summary>
		/// This is a time value kept as a long, like the gold, cash and coin amounts.
		/// </summary>
		public long expire_time;
		public int promotediap;
		public long coin;
		public long coin_id;
		public WWWResponse.AddedCard[] card_list;
		public WWWResponse.IRewardEquipItem[] rune_list;
		public WWWResponse.CommonMaterial[] common_material_list;
	}
	
	[global::System.Serializable]
	public struct BuddyRemoveState {
		/// <summary> 적 친구 삭제 시간 값</summary>
		public long next_refresh_time;
		
		/// <summary>적 친구 삭제 하루 최대 횟수 1~20회+그이후</summary>
		public int count;
	}
	
	/// <summary>
	/// Several codes share one value: -1 is both CommonInvalidParam and BillingCannotGetPID, and
	/// -999 is CommonDbErr and four billing errors. A code only has meaning for the request that
	/// returned it. A switch over this whole class cannot list two names with the same value as
	/// separate case labels.
	/// </summary>
	public static class Code {
		public const int CommonInvalidParam = -1;
		public const int CommonDbErr = -999;
		public const int CommonNotEnoughMoney = -5;
		public const int ChannelChangedUndefined1 = -101;
		public const int UnpardonedIP = -995;
		public const int BillingCannotGetPID = -1;
		public const int BillingInvalidPurchasesFormat = -998;
		public const int BillingInvalidPurchases = -999;
		public const int BillingConsumeError = -999;
		public const int BillingRegistError = -999;
		public const int BillingVerifyError = -999;
		public const int BuyItemNoShopInfo = -2;
		public const int BuyItemInvalidGoodsType = -3;
		public const int BuyItemCountLimit = -4;
		public const int BuyItemNeedRefresh = -6;
		public const int BuyItemBoosterMaxTimeOver = -7;
		public const int BuyItemNotEnoughtStock = -8;
		public const int CardLevelUpNoCard = -1;
		public const int CardLevelUpError = -2;
		public const int CardLevelUpNotEnoughGold = -3;
		public const int CardLevelUpNotEnoughCard = -4;
		public const int LadderNoReward = -2;
		public const int NoticeAlreadyReward = -10;
		public const int MissionEmpty = -10;
		public const int MissionNotFound = -11;
		public const int MissionNotMatch = -12;
		public const int MissionDoNotReward = -13;
		public const int MissionAleadyReward = -14;
		public const int MissionTierReward = -15;
		public const int MissionNoReward = -16;
		public const int MissionDailyTicketFull = -18;
		public const int RewardCashNGold = -10;
		public const int RewardAddPremiumService = -11;
		public const int NotSupportMessage = -10000;
		public const int InsufficiencyMissionPoint = -21;
		public const int OverlapClanName = -11;
		public const int BelongToClan = -12;
		public const int NotEnoughGoldForCreateClan = -100;
		public const int NotEnoughTierForCreateClan = -110;
		public const int NoMoreClanList = -120;
		public const int CannotJoinClan = -130;
		public const int alreadyJoinReqClan = -140;
		public const int maxCurrentUser = -141;
		public const int notExistClanJoinReq = -142;
		public const int lackCurrentTier = -143;
		public const int permissionDenied = -150;
		public const int remainJoinCooltime = -151;
		public const int notClanUser = -152;
		public const int NotExistClan = -153;
		public const int TargetUsnEqualExecuteUser = -154;
		public const int NotEnougCashForCreateClan = -155;
		public const int ExistClanName = -156;
		public const int AlreadyJoinedClan = -157;
		public const int DBClanInformationUpdateError = -158;
		public const int DBClanMemberUpdateError = -159;
		public const int ExistMemberForDisband = -160;
		public const int ExistKickedHistory = -161;
		public const int ClanJoinCountFull = -163;
		public const int ClanJoinAlready = -164;
		public const int ClanNotKickedLeader = -165;			
		public const int AttendanceInfomationNotExist = -100;
		public const int AttendanceRewardAlreadyReceive = -102;
		public const int AttendanceEventExpired = -103;
		public const int AttendanceRewardNoMore = -104;
		public const int AttendanceRewardReaminTime = -105;
		/// <summary>
		/// This is the only positive value here. Every other code is negative.
		/// </summary>
		public const int CdnNewVersionAvailable = 5034;
		public const int ClanCardRequireNotFindCard = -50;
		public const int ClanCardRequireNotYetTime = -51;
		public const int ClanCardRequireNotFindClan = -52;
		public const int ClanCardRequireWrongMaxCard = -54;
		public const int ClanCardDonationNotFindCard = -60;
		public const int ClanCardDonationNotFindClan = -61;
		public const int ClanCardDonationNotFindTierCode = -62;
		public const int ClanCardDonationUserLimitExceed = -63;
		public const int ClanCardDonationInitialDate = -64;
		public const int ClanCardDonationRequireLimitExceed = -65;
		public const int ClanCardDonationWrongCard = -66;
		public const int ClanCardDonationNotFindUser = -67;
		public const int ClanCardDonationLackCard = -68;
		public const int ClanCardDonationDayLimitExceed = -69;
		public const int ReplayTvArenaNotFound = -201;
		public const int WildCardFailedChange = -100;
		public const int WildCardNotFildCardData = -101;
		public const int WildCardMissingData = -102;
		public const int InBoxNotExistMessageNo = -100;
		public const int InBoxEmpty = -101;
		public const int InBoxNotExistWealthMessage = -102;
		public const int InBoxExpireMessage = -103;
		public const int BUDDY_SEARCH_NOT_FIND_NICK = -300;
		public const int BUDDY_SEARCH_NOT_FIND_USER = -301;
		public const int BUDDY_SEARCH_MYSELF = -302;
		public const int BUDDY_ACCEPT_MYSELF = -310;
		public const int BUDDY_ACCEPT_GOOD_BUDDY = -311;
		public const int BUDDY_ACCEPT_NOT_APPLY = -312;
		public const int BUDDY_APPLY_MYSELF = -320;
		public const int BUDDY_APPLY_GOOD_BUDDY = -321;
		public const int BUDDY_APPLY_ALREADY = -322;
		public const int BUDDY_REJECT_MYSELF = -330;
		public const int BUDDY_REJECT_NOT_APPLY = -331;
		public const int BUDDY_REMOVE_MYSELF = -340;
		public const int BUDDY_REMOVE_NOT_FIND_BUDDY = -341;
	}
	
	public interface IAttendanceData {
		int CurrentDay { get; }
		AttendanceRewardItem[] RewardList { get; }
		AttendanceRewardDetailItem CurrentReward { get; }
		long EndTime { get; }
		long NextTime { get; }
	}
	
	[global::System.Serializable]
	public struct Notice {
		public int noticeNo;
		public int autoPopupYN;
		public int seqNo;
		public string title;
		public string content;
		public string imageURL;
		public string linkURL;
		public long startTime;
		public long endTime;
		public WWWResponse.Notice.RewardList rewardItemInfo;
		public bool isReward;
		[global::System.Serializable]
		public struct CardSelectReward {
			public int[] reward_pick_card_list;
			public int reward_cash;
			public int reward_gold;
			public int reward_pick_count;
		}
		
		
		[global::System.Serializable]
		public struct Reward {
			public int Item_type;
			public int Item_value;
			public int Item_count;
			public WWWResponse.Notice.CardSelectReward reward_pick;
		}
		
		[global::System.Serializable]
		public struct RewardList {
			public WWWResponse.Notice.Reward[] rewards;
		}
	}
	
	[global::System.Serializable]
	public struct RewardInfo {
		public int type;
		public int create_count;
		/// <summary>
		/// Times in this struct are ulong, while most other response times are long, so assigning
		/// one to the other needs an explicit cast.
		/// </summary>
		public ulong create_time;
		public int group_id;
		public int tier;
		public int step;
		public ulong possible_time;
	}
	
	[global::System.Serializable]
	public struct RewardItem {
		public int balance_gold;
		public int balance_cash;
		public int balance_mileage;
		public int balance_coin;
		public int added_gold;
		public int added_cash;
		public int added_mileage;
		public int added_coin_id;
		public int added_coin;
		public WWWResponse.RewardItem_CardList[] card_list;
		public WWWResponse.RewardItem_ItemList[] term_list;
		public WWWResponse.RewardItem_SlotList[] slot_list;
	}
	
	[global::System.Serializable]
	public struct RewardItem_CardList {
		public int card_id;
		public int added_cnt;
	}
	
	[global::System.Serializable]
	public struct RewardItem_ItemList {
		public int term_id;
		public int term_value;
		public ulong term_time;
	}
	
	[global::System.Serializable]
	public struct RewardItem_SlotList {
		public int slot_id;
		public ulong slot_time;
	}
	
	[global::System.Serializable]
	public struct RewardValue {
		public int reward_item_type;
		public int reward_item_value;
		public int reward_item_count;
	}
	
	[global::System.Serializable]
	public struct ServerInfo {
		public WWWResponse.Server_Info_Detail clan;
		public WWWResponse.Server_Info_Detail buddy;
	}
	
	[global::System.Serializable]
	public struct Server_Info_Detail {
		public string chatting_hash;
		public string server_domain;
		/// <summary>
		/// The port travels as an int next to its domain. The clan and buddy chat servers each get
		/// their own pair.
		/// </summary>
		public int server_port;
		public long timestamp;
	}
}

namespace WWWResponse.Shop {
	[global::System.Serializable]
	public struct Event_Slot_Info {
		public long eventDateStart;
		public float discountRate;
		public int itemType;
		public int eventTier;
		public int goodsId;
		public int itemValue;
		public int priceType;
		public int ribbon;
		public long eventDateEnd;
		public int priceValue;
		public int slotNo;
		public int itemCount;
	}
}
