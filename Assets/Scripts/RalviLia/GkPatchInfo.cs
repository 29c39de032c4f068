/*
 * Keeps the app version, the newest patch version and a fixed table of 20 server address slots,
 * and can write the two versions to a text file. The constructor allocates the table before Init,
 * because Init fills every slot with an empty string through InitServerIP. AddServerIP and the
 * getters then read those slots without null checks. SavePatchInfo formats a small sectioned text
 * block and saves it as AppPatchInfo.txt under the system data root path.
 */
using System.Text;
using ObvaTec;
using UnityEngine;

namespace RalviLia
{
    public class GkPatchInfo
    {
        private string                      szAppVersion;
        private int                         nNewPatchVersion;
        private string[]                    szServerIP;
        private int                         nServerNum;

        public GkPatchInfo()
        {
            szServerIP						= new string[ 20 ];

            Init();
        }

        private void Init()
        {
            // These defaults stay in place until SetData replaces them.
            szAppVersion					= "1.0.1";
            nNewPatchVersion				= 10000;
            
            InitServerIP();
        }

		public void SetData( string appver, int patchver )
        {
            szAppVersion					= appver;
            nNewPatchVersion				= patchver;
        }

        public void InitServerIP()
        {
            for( int i=0; i<20; ++i )
            {
                szServerIP[ i ]				= string.Empty;
            }
            nServerNum						= 0;
        }

        public void AddServerIP( string serverip )
        {
            if( serverip == null || serverip.Length == 0 )
                return;

            // Once one address is stored, later calls return here. The first call fills slot 0,
            // since InitServerIP leaves every slot empty, so nServerNum is only ever 0 or 1.
            if( nServerNum > 0 )
                return;

            for( int i=0; i<20; ++i )
            {
                if( szServerIP[ i ].Length == 0 )
                {
                    szServerIP[ i ]			= serverip;

                    ++nServerNum;

                    return;
                }
            }
        }

        public string GetAppVersion()
        {
            return szAppVersion;
        }

        public int GetNewPatchVersion()
        {
            return nNewPatchVersion;
        }

        public string GetServerIP()
        {
            return szServerIP[ 0 ];
        }

        public string GetServerIP( int index )
        {
            // An out-of-range index falls back to slot 0 instead of throwing. For example,
            // GetServerIP(25) returns the same string as GetServerIP().
            if( index < 0 || index >= 20 )
                index						= 0;

            return szServerIP[ index ];
        }

        public int GetServerNum()
        {
            return nServerNum;
        }

        public void SavePatchInfo()
        {
            try
            {
                StringBuilder sb			= new StringBuilder( 256 );
                sb.Append( "[PatchInfo]" );
                sb.Append( "\r\n" );
                sb.Append( "AppVer=" + szAppVersion );
                sb.Append( "\r\n" );
                // The saved text is three CRLF-separated lines: the section header, AppVer and
                // PatchVer, with no trailing line break.
                sb.Append( "PatchVer=" + nNewPatchVersion.ToString() );

                Debug.LogWarning( "AppPatchInfo.txt SaveData = " + sb.ToString() );

                SPFileLoader fl				= new SPFileLoader( 256 );

                fl.SetFileData( sb.ToString() );

                string path					= TSingleton<GkSystemInformation>.Instance.GetSystemDataRootPath();
                eERRORFILE result			= fl.SaveFileInfoByText( path, "AppPatchInfo.txt" );
                // A failed save is only logged, and the method returns normally either way.
                if( eERRORFILE.SUCCESS != result )
                {
                    Debug.LogWarning( "AppPatchInfo.txt SaveFileInfoByText Error = " + result.ToString() );
                }

                fl.Dispose();
                fl							= null;
            }
            catch( System.Exception ex )
            {
                Debug.LogWarning( ex );
            }
        }
    }
}
