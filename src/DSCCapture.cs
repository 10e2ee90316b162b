/*
 * Tracks a capture's readiness as an integer state checked against three static levels, unprepared
 * 0, prepared 1 and active 2; each query returns 1 when the state matches its level and 0
 * otherwise.
 */
namespace CmnDSValueAccessCore
{
    public partial class DSCCapture
    {  
      private static int s_icDTACaptureUnpreparedState= 0;
      private static int s_icDTACapturePreparedState = 1;
      private static int s_icDTACaptureActiveState= 2;

      private unsafe void* m_pDTACapture; //void*
      private unsafe void* m_pDTACaptureResult; //void*
      private int m_iCapState;

        public DSCCapture()
        {
            create();
        }

        public int isActiveCANorLINCapture()
        {
            return (s_icDTACaptureActiveState == m_iCapState) ? 1 : 0;
        }

        public int isPreparedCANorLINCapture()
        {
            return (s_icDTACapturePreparedState == m_iCapState) ? 1 : 0;
        }
    }
}
