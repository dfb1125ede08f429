namespace ConsoleCommonWpfLib.Utils
{
    public static partial class NetworkDefs
    {
        /// <summary>
        /// NAC 연결 차단 사유
        /// </summary>
        public enum E_NNS_NAC_CONNECTION_DENY_REASON : uint
        {
            /// <summary>
            /// 부적합하다
            /// </summary>
            E_NNS_NAC_CONNECTION_DENY_REASON_NONE = 0x0,

            /// <summary>
            /// 관리 대상이 아닌 클라이언트 단말이다
            /// </summary>
            E_NNS_NAC_CONNECTION_DENY_REASON_NON_MANAGED = 0x2,

            /// <summary>
            /// 클라이언트 컴퓨터에 다른 계정으로 로그인 한 사용자가 있다
            /// </summary>
            E_NNS_NAC_CONNECTION_DENY_REASON_DIFFERENT_ACCOUNT = 0x3,

            /// <summary>
            /// 실시간 검사기능이 비활성화 되어 있다
            /// </summary>
            E_NNS_NAC_CONNECTION_DENY_REASON_PROTECTION_DISABLED = 0x4,

            /// <summary>
            /// 악성코드 위협 요인이 중간이다
            /// </summary>
            E_NNS_NAC_CONNECTION_DENY_REASON_RISK_MEDIUM = 0x5,

            /// <summary>
            /// 악성코드 위협 요인이 높다
            /// </summary>
            E_NNS_NAC_CONNECTION_DENY_REASON_RISK_HIGH = 0x6,

            /// <summary>
            /// 악성코드 위협 요인이 매우 높다
            /// </summary>
            E_NNS_NAC_CONNECTION_DENY_REASON_RISK_CRITICAL = 0x7,

            /// <summary>
            /// This is uint.MaxValue, the largest value the underlying type can hold. The reasons
            /// are plain sequential codes, not bit flags, and 0x1 has no name. Combining them
            /// bitwise gives wrong results: DIFFERENT_ACCOUNT | PROTECTION_DISABLED is 0x3 | 0x4 =
            /// 0x7, which reads back as RISK_CRITICAL.
            /// </summary>
            E_NNS_NAC_CONNECTION_DENY_REASON_FORCEDWORD = 0xFFFFFFFF
        };
    }
}
