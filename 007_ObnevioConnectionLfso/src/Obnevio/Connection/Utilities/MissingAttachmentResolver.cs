/*
 * Holds the outcome of resolving a repository entry. The base type carries the kind of outcome and
 * the server name. One subclass describes a deleted entry by its last user, last path and type.
 * The other describes a found entry by path, id, type and an optional referenced type. Each
 * subclass constructor fixes the outcome kind through the base constructor, so a caller can test
 * Result and then cast to the matching subclass.
 */
using Obnevio.Connection.Lfso;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Utilities
{
    /// <summary>
    /// 資源庫實體解析的結果。
    /// </summary>
    public class EntryResolverResults
    {
        private string serverName;
        /// <summary>
        /// The parameterless constructor leaves this at the enum's default value. Subclasses set it
        /// through the base constructor or the protected setter.
        /// </summary>
        private EntryResolverResult result;

        /// <summary>
        /// 初始化<see cref="EntryResolverResults"/>的實例。
        /// </summary>
        public EntryResolverResults()
        {
        }

        /// <summary>
        /// 初始化<see cref="EntryResolverResults"/>的實例。
        /// </summary>
        public EntryResolverResults(EntryResolverResult result, string serverName)
        {
            this.result = result;
            this.serverName = serverName;
        }

        /// <summary>
        /// 取得解析的結果。
        /// </summary>
        public EntryResolverResult Result
        {
            get { return result; }
            protected set { result = value; }
        }

        /// <summary>
        /// 取得或設定引用物件的伺服器名稱。
        /// </summary>
        public string ServerName
        {
            get { return serverName; }
            // Unlike Result, the server name stays publicly settable after construction.
            set { serverName = value; }
        }


    }

    /// <summary>
    /// 表示資源庫實體已經被刪除需要還原。
    /// </summary>
    public class EntryDeletedResolverResult : EntryResolverResults
    {
        /// <summary>
        /// The type of the deleted entry is publicly settable, unlike User and LastPath, whose
        /// setters are protected.
        /// </summary>
        private LFEntryType entryType;
        string lastPath;
        string user;

        /// <summary>
        /// 初始化<see cref="EntryDeletedResolverResult"/>的實例。
        /// </summary>
        /// <param name="user">最後修改的使用者或者群組。</param>
        /// <param name="lastPath">實體最後的路徑。</param>
        /// <param name="type">引用物件的類型。</param>
        public EntryDeletedResolverResult(string user, string lastPath, LFEntryType type, string server)
            : base(EntryResolverResult.EntryDeleted, server)
        {
            this.user = user;
            this.lastPath = lastPath;
            entryType = type;
        }

        /// <summary>
        /// 取得或設定最後修改的使用者或者群組。
        /// </summary>
        public string User
        {
            get { return user; }
            protected set { user = value; }
        }

        /// <summary>
        /// 取得或設定實體最後的路徑。
        /// </summary>
        public string LastPath
        {
            get { return lastPath; }
            protected set { lastPath = value; }
        }

        /// <summary>
        /// 取得或設定引用物件的類型。
        /// </summary>
        public LFEntryType EntryType
        {
            get { return entryType; }
            set { entryType = value; }
        }
    }

    /// <summary>
    /// 表示一個資源庫實體已經被找到。
    /// </summary>
    public class EntryFoundResolverResult : EntryResolverResults
    {
        private LFEntryType entryType;
        /// <summary>
        /// Only the five-argument constructor sets this; the four-argument constructor leaves it at
        /// the enum's default value.
        /// </summary>
        private LFEntryType referencedType;
        private string entryPath;
        /// <summary>
        /// The found result has no setters, so path, id and both types are fixed once the object is
        /// constructed.
        /// </summary>
        private int entryId;

        /// <summary>
        /// 初始化<see cref="EntryFoundResolverResult"/>的實例。
        /// </summary>
        /// <param name="entryPath">實體的路徑。</param>
        /// <param name="entryId">實體的唯一編號。</param>
        /// <param name="entryType">實體的類型</param>
        public EntryFoundResolverResult(string entryPath, int entryId, LFEntryType entryType, string entryServer)
            : base(EntryResolverResult.EntryFound, entryServer)
        {
            this.entryPath = entryPath;
            this.entryId = entryId;
            this.entryType = entryType;
        }

        /// <summary>
        /// 初始化<see cref="EntryFoundResolverResult"/>的實例。
        /// </summary>
        /// <param name="entryPath">實體的路徑。</param>
        /// <param name="entryId">實體的唯一編號。</param>
        /// <param name="entryType">實體的類型</param>
        /// <param name="referencedType">參考點實體的類型</param>
        public EntryFoundResolverResult(string entryPath, int entryId, LFEntryType entryType, LFEntryType referencedType, string entryServer)
            : this(entryPath, entryId, entryType, entryServer)
        {
            this.referencedType = referencedType;
        }

        /// <summary>
        /// 實體相關類型。
        /// </summary>
        public LFEntryType EntryType
        {
            get { return entryType; }
        }

        /// <summary>
        /// 參考點的實體類型相關類型。
        /// </summary>
        public LFEntryType ReferencedType
        {
            get { return referencedType; }
        }

        /// <summary>
        /// 實體的路徑。
        /// </summary>
        public string EntryPath
        {
            get { return entryPath; }
        }

        /// <summary>
        /// 實體的唯一編號。
        /// </summary>
        public int EntryId
        {
            get { return entryId; }
        }
    }




}
