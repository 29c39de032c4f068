/*
 * Result codes for file access; zero means success, the others name failures.
 */
namespace ObvaTec
{
    public enum eERRORFILE
    {
        SUCCESS = 0,
        ERR_DIRECTORY,
        ERR_FILENOTFOUND,
        ERR_ETCERROR,
    };
}
