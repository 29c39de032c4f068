using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using System.Text;
using System.ComponentModel;
using UnityEngine;

namespace CallaNo
{
    //------------------------------------------------------------------------------------
    /// \brief 네트워크 웹
    /// <summary>
    /// 네트워크 웹
    /// <para>웹 파일 다운로드
    /// </para>
    /// </summary>
    //------------------------------------------------------------------------------------
    public class GkNetworkWeb : IDisposable
    {
        //--------------------------------------------------------------------------------
        // private member variable
        //--------------------------------------------------------------------------------
        private WebClient                   kWebClient;
        /// <summary>
        /// Collects downloaded text for GetResultData. It is null after Init or Dispose.
        /// </summary>
        private StringBuilder               sbResultData;

        private DownloadStringAsyncEvent    deDownloadStringAsync;
        private DownloadFileAsyncEvent      deDownloadFileAsync;
        private ProgressChangedEvent        deProgressChanged;

        private UploadStringCompletedEventHandler   deUploadStringAsync;

        //--------------------------------------------------------------------------------
        ///  \brief 생성자
        /// <summary>
        /// 생성자
        /// <para>객체 생성
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public GkNetworkWeb()
        {
            kWebClient                          = new WebClient();
            sbResultData                        = new StringBuilder();
        }

        //--------------------------------------------------------------------------------
        /// \brief 초기화
        /// <summary>
        /// 초기화
        /// <para>초기화
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void Init()
        {
            // Also the Dispose path. After it kWebClient is null and the instance cannot start
            // another request. Repeated calls are harmless due to the null checks.
            if (kWebClient != null)
            {
                kWebClient.Dispose();
                kWebClient                      = null;
            }

            if (sbResultData != null)
            {
                sbResultData                    = null;
            }
        }

        //--------------------------------------------------------------------------------
        /// \brief IDisposable 해제 함수
        /// <summary>
        /// IDisposable 해제 함수
        /// <para>클래스를 해제한다.
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void Dispose()
        {
            Init();
        }

        //--------------------------------------------------------------------------------
        /// \brief 생성자 호출 함수
        /// <summary>
        /// 생성자 호출 함수
        /// <para>생성자를 호출하는 함수
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public static GkNetworkWeb Create()
        {
            return new GkNetworkWeb();
        }

        //--------------------------------------------------------------------------------
        /// \brief SSL 보안 콜백 함수
        /// <summary>
        /// SSL 보안 콜백 함수
        /// <para>SSL로 통신할 때 보안 콜백 함수
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public bool SSLCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // No policy errors means acceptance.
            bool bIsOk          = true;
            // If there are errors in the certificate chain, look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                // A name mismatch or a missing certificate rejects immediately, without looking at
                // the chain.
                if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
                {
                    return false;
                }

                // Entries with RevocationStatusUnknown are skipped. Any other status rebuilds the
                // chain with online revocation checks over the whole chain, and the first failed
                // build rejects.
                for (int i=0; i<chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        continue;
                    }

                    chain.ChainPolicy.RevocationFlag                    = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode                    = X509RevocationMode.Online;
                    // One minute: 0 hours, 1 minute, 0 seconds.
                    chain.ChainPolicy.UrlRetrievalTimeout               = new TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags                 = X509VerificationFlags.NoFlag;

                    bool bReturnVal     = chain.Build((X509Certificate2)certificate);
                    if (!bReturnVal)
                    {
                        bIsOk           = false;
                        break;
                    }
                }
            }

            return bIsOk;
        }

        //--------------------------------------------------------------------------------
        /// \brief 웹 파일 동기화 다운 로드
        /// <summary>
        /// 웹 파일 다운 로드
        /// <para>웹 파일을 동기화로 다운 로드 받는다.
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void DownloadStringSync(string url)
        {
            // Blocks until done, then disposes the client, so this instance serves a single
            // request.
            kWebClient.Encoding = Encoding.UTF8;
            // WebHeaderCollection.Add accepts the "name: value" form as one string.
            kWebClient.Headers.Add("User-Agent: Other");

            string szDownloadStr = kWebClient.DownloadString(url);
            sbResultData.Append(szDownloadStr);

            kWebClient.Dispose();
            kWebClient          = null;
        }

        //--------------------------------------------------------------------------------
        /// \brief 웹 파일 비동기화 다운 로드
        /// <summary>
        /// 웹 파일 비동기화 다운 로드
        /// <para>웹 파일을 비동기화로 다운 로드 받는다.
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void DownloadStringAsync(string url, DownloadStringAsyncEvent onDownloadFunc)
        {
            deDownloadStringAsync               = onDownloadFunc;

            kWebClient.Encoding = Encoding.UTF8;
            kWebClient.Headers.Add("User-Agent: Other");

            // RequestStringCompleted disposes the client before calling back. The callback should
            // read args or GetResultData, not the client.
            kWebClient.DownloadStringCompleted  += RequestStringCompleted;

            kWebClient.DownloadStringAsync(new Uri(url));
        }

        //--------------------------------------------------------------------------------
        /// \brief 응답 받은 결과 데이타를 가져온다
        /// <summary>
        /// 응답 받은 결과 데이타를 가져온다
        /// <para>응답 받은 결과 데이타를 가져온다
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public string GetResultData()
        {
            // Empty until a download succeeds. Throws once Init or Dispose has nulled the builder.
            return sbResultData.ToString();
        }

        //--------------------------------------------------------------------------------
        /// \brief 웹 파일 비동기화 다운 로드
        /// <summary>
        /// 웹 파일 비동기화 다운 로드
        /// <para>웹 파일을 비동기화로 다운 로드 받는다.
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        public void DownloadFileAsync(string url, string filepath, DownloadFileAsyncEvent onDownloadFunc, ProgressChangedEvent onPrcessFunc)
        {
            // Completion here does not dispose the client. Dispose or Init releases it.
            deDownloadFileAsync                 = onDownloadFunc;
            deProgressChanged                   = onPrcessFunc;

            kWebClient.Headers.Add("User-Agent: Other");
            kWebClient.DownloadFileCompleted    += RequestFileCompleted;
            kWebClient.DownloadProgressChanged  += ProgressChanged;

            kWebClient.DownloadFileAsync(new Uri(url), filepath);
        }

        public void UploadStringAsync(string url, string method, string packetdata, GkPacketHeader headerinfo, UploadStringCompletedEventHandler onUploadStringFunc)
        {
            deUploadStringAsync                 = onUploadStringFunc;

            // Indexer assignment replaces an existing value instead of adding a second one.
            kWebClient.Headers[HttpRequestHeader.UserAgent]             = "Other";
            kWebClient.Headers[HttpRequestHeader.ContentType]           = "application/json; charset=utf-8";

            kWebClient.UploadStringCompleted    += UploadStringCompleted;

            // headerinfo is the user token and comes back as e.UserState in the completion
            // handler.
            kWebClient.UploadStringAsync(new Uri(url), method, packetdata, headerinfo);
        }

        //--------------------------------------------------------------------------------
        /// \brief 웹 파일 비동기 다운 로드 콜백
        /// <summary>
        /// 웹 파일 비동기 다운 로드 콜백
        /// <para>웹 파일이 비동기 다운로드 되었을 때 호출하는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        private void RequestStringCompleted(object sender, DownloadStringCompletedEventArgs args)
        {
            // Errors are only logged here. The callback still receives args and must check Error
            // and Cancelled itself.
            if (args.Error != null)
            {
                Debug.Log(args.Error.Message);
            }

            if (args.Cancelled == false && args.Error == null)
            {
                string szDownloadStr            = args.Result;
                // Only a successful, uncancelled download is appended.
                sbResultData.Append(szDownloadStr);
            }

            // The client is released before the callback runs.
            kWebClient.Dispose();
            kWebClient                          = null;

            if (deDownloadStringAsync != null)
            {
                deDownloadStringAsync(sender, args);
            }
        }

        //--------------------------------------------------------------------------------
        /// \brief 웹 파일 비동기 다운 로드 콜백
        /// <summary>
        /// 웹 파일 비동기 다운 로드 콜백
        /// <para>웹 파일이 비동기 다운로드 되었을 때 호출하는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        private void RequestFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (deDownloadFileAsync != null)
            {
                deDownloadFileAsync(sender, e);
            }
        }

        //--------------------------------------------------------------------------------
        /// \brief 웹 파일 비동기 다운 로드 진행 콜백
        /// <summary>
        /// 웹 파일 비동기 다운 로드 진행 콜백
        /// <para>웹 파일이 비동기 다운로드 진행될 때 호출하는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (deProgressChanged != null)
            {
                deProgressChanged(sender, e);
            }
        }

        //--------------------------------------------------------------------------------
        /// \brief 문자열 업로드 완료 콜백
        /// <summary>
        /// 문자열 업로드 완료 콜백
        /// <para>문자열 비동기 업로드가 끝났을 때 호출하는 콜백
        /// </para>
        /// </summary>
        //--------------------------------------------------------------------------------
        private void UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (deUploadStringAsync != null)
            {
                // Passes this instead of the WebClient as sender, so handlers can cast it to
                // GkNetworkWeb to unregister and Dispose it.
                deUploadStringAsync(this, e);
            }
        }

    } // Class : GkNetworkWeb
}
