using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using RenbeRia;
using UnityEngine;

namespace RalviLia
{
	/// <summary>
	/// One file download. Fetches to szDestPath, then checks MD5 and unzips. Callers poll
	/// GetDownloadStatus and GetDownloadPercent.
	/// </summary>
	public class GkPatchDownload
	{
		//--------------------------------------------------------------------------------
		// private member variable
		//--------------------------------------------------------------------------------
		private string							szFilePath = string.Empty;										// 다운로드 파일 패스
		private int								nDownloadPercent;												// 다운로드 퍼센트
		private int								nPatchVersion;													// 패치 버전
		private bool							bPackage;														// 패키지 파일 여부

		private CallaNo.GkNetworkWeb			pkNetworkWeb;													// 네트워크 웹

		private ePATCHDOWNLOAD_STATUS			ePatchDownloadStatus;											// 패치 다운로드 상태

		private string							szSourceURL 		= string.Empty;								// 받을 대상 소스 (주소)
		private string							szDestPath			= string.Empty;								// 받을 대상 경로 (폴더 + 파일이름)
		private string							szMD5 				= string.Empty;									// 다운로드 받을 파일 MD5

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 정보 설정
		/// <summary>
		/// 패치 다운로드 정보 설정
		/// <para>다운로드할 파일 경로, 소스 주소, 대상 경로, MD5 값을 설정함.
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public GkPatchDownload(string filepath, string srcurl, string dstpath, int patchsize, string md5)
		{
			Init();

			// Patch format 개편 전에는 폴더패스가 파일 이름으로 잡히며 확장자도 없어서 .ab 확장자를 넣어줘야 함
			// Patch format 개편 이후 폴더/폴더.ab 형식으로 바뀌며 확장자가 정상적으로 들어있으나
			// 하위 호환성을 위해 Bundle info query를 통한 patch download는 .ab 확장자가 들어있어야 함
			if (IsSameFolderAndFile(dstpath) == true && Path.GetExtension(dstpath) == string.Empty)
			{
				// Only the source URL gains the extension; szDestPath is unchanged. "a/Foo/Foo"
				// matches, while "a/Foo/Foo.ab" and "a/Bar/Foo" leave the URL unchanged.
				srcurl = srcurl + GkBundleInfo.BUNDLE_EXT;
			}

			szFilePath			= filepath;
			szSourceURL			= srcurl;
			szDestPath			= dstpath;
			szMD5				= md5;
		}

		//--------------------------------------------------------------------------------
		/// \brief 초기화 함수
		/// <summary>
		/// 초기화 함수
		/// <para>초기화 한다.
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		private void Init()
		{
			nDownloadPercent	= 0;
			// 네트워크 웹
			if (pkNetworkWeb != null)
			{
				pkNetworkWeb.Dispose();
				pkNetworkWeb	= null;
			}
			ePatchDownloadStatus = ePATCHDOWNLOAD_STATUS.DOWN_INIT;
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 패키지 파일 설정
		/// <summary>
		/// 패치 다운로드 패키지 파일 설정
		/// <para>패치 다운로드 패키지 파일로 버전을 패키지로 설정
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public void SetPackageDownload(int patchver, bool package)
		{
			nPatchVersion			= patchver;
			bPackage				= package;
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 버전 가져오기
		/// <summary>
		/// 패치 버전 가져오기
		/// <para>설정된 패치 버전을 가져옴</para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public int GetPatchVersion()
		{
			return nPatchVersion;
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 패키지 파일 여부
		/// <summary>
		/// 패치 다운로드 패키지 파일 여부
		/// <para>패키지 파일로 설정되었는지 여부를 가져옴
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public bool IsbPackage()
		{
			return bPackage;
		}

		//--------------------------------------------------------------------------------
		/// \brief 다운로드 파일 경로 가져오기
		/// <summary>
		/// 다운로드 파일 경로 가져오기
		/// <para>다운로드 파일 경로를 가져옴
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public string GetFilePath()
		{
			return szFilePath;
		}

		public string GetDestPath()
		{
			return szDestPath;
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 상태 가져오기
		/// <summary>
		/// 패치 다운로드 상태 가져오기
		/// <para>현재 패치 다운로드 상태를 가져옴
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public ePATCHDOWNLOAD_STATUS GetDownloadStatus()
		{
			return ePatchDownloadStatus;
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 시작
		/// <summary>
		/// 패치 다운로드 시작
		/// <para>대상 폴더를 만들고 파일을 비동기로 다운로드 받음</para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public void StartDownload()
		{
			// WebClient cannot write a file into a folder that does not exist, so the folder is
			// made first.
			GkPatchUtil.MakeDirectory(szDestPath);

			ePatchDownloadStatus			= ePATCHDOWNLOAD_STATUS.DOWN_PROCESS;
			pkNetworkWeb					= CallaNo.GkNetworkWeb.Create();
			// nDownloadPercent is not reset here. A retry keeps reporting the previous value until
			// the first progress event.
			pkNetworkWeb.DownloadFileAsync(szSourceURL, szDestPath, DownloadCompleted, ProgressChanged);

			Debug.LogWarning(szDestPath);
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 재시작
		/// <summary>
		/// 패치 다운로드 재시작
		/// <para>진행 중인 다운로드를 종료하고 다시 다운로드 받음</para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public void RetryDownload()
		{
			// EndDownload dereferences pkNetworkWeb, so RetryDownload and EndDownload require a
			// prior StartDownload.
			EndDownload();

			StartDownload();
		}

		//--------------------------------------------------------------------------------
		/// \brief 다운로드 종료
		/// <summary>
		/// 다운로드 종료
		/// <para>다운로드 종료</para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public void EndDownload()
		{
			pkNetworkWeb.Dispose();
			pkNetworkWeb					= null;

			ePatchDownloadStatus			= ePATCHDOWNLOAD_STATUS.DOWN_INIT;
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 콜백
		/// <summary>
		/// 패치 다운로드 콜백
		/// <para>패치 다운로드 성공 및 실패에 따라 다운로드 상태를 변경해줌
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
		{
			try
			{
				// Cancel gives DOWN_RETRY. A direct SocketException, or an IOException wrapping a
				// non-socket error, gives DOWN_FAILED. An IOException wrapping a SocketException
				// gives DOWN_RETRY. Everything else gives DOWN_RECONNECT.
				if (e.Cancelled)								// 다운로드 취소
				{
					ePatchDownloadStatus			= ePATCHDOWNLOAD_STATUS.DOWN_RETRY;
				}
				else if (e.Error != null)						// 다운로드 에러
				{
					if (e.Error.InnerException != null)
					{
						if (e.Error.InnerException is SocketException)
						{
							ePatchDownloadStatus			= ePATCHDOWNLOAD_STATUS.DOWN_FAILED;		// 다운로드 실패
						}
						else if (e.Error.InnerException is IOException)
						{
							if (e.Error.InnerException.InnerException != null)
							{
								if (e.Error.InnerException.InnerException is SocketException)
								{
									ePatchDownloadStatus = ePATCHDOWNLOAD_STATUS.DOWN_RETRY;			// 다운로드 다시 시도
								}
								else
								{
									ePatchDownloadStatus = ePATCHDOWNLOAD_STATUS.DOWN_FAILED;
								}
							}
							else
							{
								Debug.LogWarning(string.Format("Exception : {0}", e.Error.InnerException));								// 예외
								Debug.LogWarning(string.Format("Exception message : {0}", e.Error.InnerException.Message));			// 예외 메시지

								ePatchDownloadStatus = ePATCHDOWNLOAD_STATUS.DOWN_RECONNECT;
							}
						}
						else
						{
							Debug.LogWarning(string.Format("Exception : {0}", e.Error.InnerException));								// 예외
							Debug.LogWarning(string.Format("Exception message : {0}", e.Error.InnerException.Message));			// 예외 메시지

							ePatchDownloadStatus = ePATCHDOWNLOAD_STATUS.DOWN_RECONNECT;
						}
					}
					else
					{
						Debug.LogWarning(string.Format("Exception : {0}", e.Error));												// 예외
						ePatchDownloadStatus = ePATCHDOWNLOAD_STATUS.DOWN_RECONNECT;
					}
				}
				else											// 다운로드 성공
				{
					// MD5CheckSum 검증
					bool bCheckMD5					= GkPatchUtil.CheckMD5(szMD5, szDestPath);
					// Unzip runs only after the MD5 check passes.
					if (bCheckMD5 == false)
					{
						ePatchDownloadStatus		= ePATCHDOWNLOAD_STATUS.DOWN_FAILED;
					}
					else
					{
						bool szUnzip				= GkPatchUtil.UnZipFile(szDestPath, szDestPath);
						if (szUnzip == false)
						{
							ePatchDownloadStatus	= ePATCHDOWNLOAD_STATUS.DOWN_FAILED;
						}
						else
						{
							ePatchDownloadStatus	= ePATCHDOWNLOAD_STATUS.DOWN_SUCCESS;
						}
					}

					// 압축 파일은 해제 후 삭제
					string szExt				= Path.GetExtension(szDestPath);

					// Runs whether MD5 or unzip failed or not. Any extension containing "zip"
					// matches, so ".zip" and ".gzip" are both deleted.
					if (szExt.Contains("zip"))
					{
						GkPatchUtil.DeleteFile(szDestPath);
					}
				}
			}
			catch (System.Exception ex)
			{
				Debug.LogWarning(string.Format("System Exception : {0}", ex.ToString()));
				// Exceptions from the MD5 check, unzip or delete all end as DOWN_FAILED.
				ePatchDownloadStatus		= ePATCHDOWNLOAD_STATUS.DOWN_FAILED;
			}

			// 패치 다운로드 상태가 다운로드 성공이 아닌경우
			if (ePatchDownloadStatus != ePATCHDOWNLOAD_STATUS.DOWN_SUCCESS)
			{
				Debug.LogWarning("PatchDownloadStatus = " + ePatchDownloadStatus.ToString());
			}

			CallaNo.GkNetworkWeb pkNetWeb		= sender as CallaNo.GkNetworkWeb;
			if (pkNetWeb != null)
			{
				pkNetWeb.Dispose();
				pkNetWeb = null;
			}
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 진행 콜백
		/// <summary>
		/// 패치 다운로드 진행 콜백
		/// <para>패치 다운로드 퍼센트 값을 갱신해줌
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// 0 to 100 as reported by WebClient.
			nDownloadPercent			= e.ProgressPercentage;
		}

		//--------------------------------------------------------------------------------
		/// \brief 패치 다운로드 퍼센트 가져오기
		/// <summary>
		/// 패치 다운로드 퍼센트 가져오기
		/// <para>패치 다운로드 퍼센트를 정수형 변수로 가져옴
		/// </para>
		/// </summary>
		//--------------------------------------------------------------------------------
		public int GetDownloadPercent()
		{
			return nDownloadPercent;
		}

		//--------------------------------------------------------------------------------
		/// \brief 확장자를 제외한 파일 경로에서 파일 폴더 이름과 비교하여 동일한지 확인 후 bool형으로 변환
		/// <summary>
		/// 확장자를 제외한 파일 경로에서 파일 폴더 이름과 비교하여 동일한지 확인 후 bool형으로 변환
		/// </summary>
		//--------------------------------------------------------------------------------
		private bool IsSameFolderAndFile(string targetpath)
		{
			string						szFileName		= Path.GetFileNameWithoutExtension(targetpath);
			string						szFolderName	= Path.GetDirectoryName(targetpath);

			// Ordinal, case-sensitive comparison. "a/Foo/Foo.ab" gives true. "Foo" with no folder
			// compares against an empty name and gives false.
			return szFileName == Path.GetFileName(szFolderName);
		}

	} // Class : GkPatchDownload
}
