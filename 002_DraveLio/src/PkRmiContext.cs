using Nettention.Proud;

/// <summary>
/// RMI 수신 및 송신 측에서 RMI를 보낸 사람의 정보를 알아내고자 할 때 사용됩니다.

/// 수신측 : RMI 함수의 마지막 인자로 넣으면 파라미터 세팅 된 RmiContext 들이 들어옵니다.
/// 송신측 : CNetClient의 Call 또는 CNetServer의 Call 함수 등, NetClient 및 NetServer로부터 RMI를 호출할 때 마지막 인자로 RmiContext를 넣으면 설정한 정보로 동작합니다.

/// 송수신 RmiContext 양쪽에서 아래의 항목들을 설정할 수 있습니다.
/// </summary>
public class PkRmiContext
{
    /// <summary>
    /// Plain data holder. Unset fields keep the C# defaults (false, 0, 0.0), and only sentFrom
    /// starts at HostID_None. Anyone sending with this context must set reliability, priority,
    /// encryptMode and compressMode explicitly, because none of them has an initializer.
    /// </summary>
    public bool relayed;

    /// <summary>
    /// (Reserved.) Do not use this attribute.
    /// </summary>
    public HostID sentFrom = HostID.HostID_None;

    /// <summary>
    /// (Experimental) Direct P2P Multicast를 이용해 RMI를 전송할 때, 한번에 동시 전송하는 P2P 연결의 개수를 제한합니다.

    /// (주의) Direct P2P Multicast는 향후 폐지될 예정이며, PKBuffer와 CPkEvent가 폐지될 때 함께 폐지될 예정이므로 사용하지 않는 것을 권장합니다.
    /// </summary>
    public int maxDirectP2PMulticastCount;

    /// <summary>
    /// No summary exists for this field. It stays 0 unless the sender or receiver fills it, so 0
    /// cannot be told apart from an unset value.
    /// </summary>
    public long uniqueID;

    /// <summary>
    /// [For version 1.7] RMI 전송 우선순위를 지정합니다.
    /// </summary>
    public byte priority;

    /// <summary>
    /// [For version 1.7] RMI 전송 시 Reliable 전송(TCP) 혹은 Unreliable 전송(UDP) 중 하나를 지정합니다.
    /// </summary>
    public byte reliability;

    /// <summary>
    /// 송신;
    /// 송신하는 측이 한 프로세스 내에서 같은 모듈에서 수신도 할 경우 loopback을 true로 하면 해당하는  
    /// 함수가 자동 호출된다. RMI는 전송 도중 메모리 복사가 이루어지기 때문에 동일한 alias로
    /// 등록했다 하더라도 각각 독립적 메모리를 가지고 있으며 수신에 영향을 미치지 않는다.
    /// 수신;
    /// 수신되는 메시지가 loopback RMI OCall-context에 의해서 된건지 알아내는 방법
    /// </summary>
    public bool enableLoopback;

    /// <summary>
    /// 송신;
    /// [C# Only]
    /// 송/수신이 P2P인지 Server인지에 상관없이 메시지를 보낸 클라이언트는 수신한 메시지에 대한 답장은 P2P로 보낸다.
    /// 이 변수의 기본값값은 false 이지만, P2P 송수신을 엄격하게 제한하지 않도록 true 로 할 수 있다. 일보 보안 경고가 발생 할수 있음에 유의.
    ///
    /// Server 에서는 이 값이 무의미하다.
    ///
    /// 수신;
    /// RMI가 P2P로 수신됐는지 Server로 수신됐는지 알아내는 방법
    /// </summary>
    public bool enableP2PJitTrigger;

    /// <summary>
    /// [C# Only]
    /// 송신; 
    /// 로컬 PC에서 네트워크가 유난히 느린지에 대해 진단한 결과가 STS_SEND_PEND이면 서버 Relay 기능을 이용하여 메시지 전송을 한다.
    /// Relay 기능을 사용하면 수신측에 메시지는 전달되나 수신측에서는 메시지를 송신한 호스트가 서버로 구분된다.
    ///
    /// 수신;
    /// 메시지가 relay서버를 통해왔는지 직접 왔는지을 알아내는 방법
    /// </summary>
    public bool allowRelaySend;

    /// <summary>
    /// 송신; 
    /// [C# Only]
    /// Relay 송신 기능 사용시 얼마만큼 느릴 때 Relay를 실행할지 상대적 비율(송신을 모두 완료하는 데 소요되는 시간이 예상 전송속도 대비에서 기준이 이 값을 초과할 때).
    /// </summary>
    public double forceRelayThresholdRatio;

    /// <summary>
    /// [For version 1.7] RMI 전송 데이터의 암호화 방법을 지정합니다.
    /// </summary>
    public byte encryptMode;

    /// <summary>
    /// [For version 1.7] RMI 전송 데이터의 압축 방법을 지정합니다.
    /// </summary>
    public byte compressMode;
}
