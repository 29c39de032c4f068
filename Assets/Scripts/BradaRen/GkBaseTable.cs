/*
 * Base for table loaders. A subclass's constructor sets its .gdt path, and ParseData takes one
 * parsed row. Subclasses usually turn the row into a GkBaseData record and register it with the
 * game data manager or the text manager.
 */
namespace BradaRen
{
    public abstract class GkBaseTable
    {
        private string szDataPath;
        private GkTextManager.eTextType _texttype;

        public GkBaseTable()
        {
            szDataPath = string.Empty;
        }

        public void SetPath(string filename)
        {
            // No separator is inserted before gdtinfo, so the root path must end with one. For
            // example, SetPath("battlewave") gives root + "gdtinfo/battlewave.gdt".
            szDataPath = string.Format("{0}gdtinfo/{1}.gdt", TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath(), filename);
        }
        public string GetPath()
        {
            return szDataPath;
        }

        virtual public bool ParseData(GkDataPaser row)
        {
            return false;
        }

        virtual protected bool SaveTableData<T>(GkDataPaser row) where T : GkBaseData, new()
        {
            T data = new T();
            data.SetData(row);
            return TSingleton<GkGameDataManager>.Instance.SetData(data);

        }

        /// <summary>
        /// Registers under _texttype, so SetTextType must run before rows are parsed. Otherwise the
        /// enum's default value is used.
        /// </summary>
        virtual protected bool SaveTextData<T>(GkDataPaser row) where T : GkBaseData, new()
        {
            T data = new T();
            data.SetData(row);
            return TSingleton<GkTextManager>.Instance.SetData(_texttype, data);
        }

        public void SetTextType(GkTextManager.eTextType eType)
        { _texttype = eType; }

        public virtual GkTextManager.eTextType GetTextType()
        { return _texttype; }
    }
}
