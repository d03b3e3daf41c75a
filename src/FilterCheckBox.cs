/*
 * Drives a checkbox keyword filter that edits either the document or the segment keyword
 * selection, depending on the service kind. InitIfNecessary attaches the service change event and
 * the items' SelectedChanged event once. LoadOrRefreshData then queries the service with the other
 * side's selection plus navigation and search context, and fills FilterCheckBoxItemsData with the
 * result. Selected keywords live in the shared ISelectedKeywordContext, so this class and the
 * items data edit the same lists. SendKeywords hands both selections and both logic values to the
 * parent messenger, and the context is asked after each change whether sending is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;


namespace Renmevik.ViewModel.KeywordFilter
{
    public class FilterCheckBox : IKeywordFilter
    {
        private IKeywordFilter.MainStateEnum m_mainState;
        public IKeywordFilter.MainStateEnum MainState
        {
            get => m_mainState;
            // Raises OnMainStateChanged only on a real change, so assigning the same state again
            // does not notify.
            private set
            {
                if (m_mainState == value)
                    return;
                m_mainState = value;
                OnMainStateChanged?.Invoke(m_mainState);
            }
        }

        private readonly FilterCheckBoxItemsData m_data;

        private readonly IKeywordFilterService m_service;
        private readonly ISelectedKeywordContext m_selectedKeywordContext;
        /// <summary>
        /// Guards InitIfNecessary so its handlers are attached once; a second attachment would
        /// double every reload and change check.
        /// </summary>
        private bool m_isInit = false;

        public event Action<IKeywordFilter.MainStateEnum>? OnMainStateChanged;
        public event Action<bool>? OnCanSendKeywordsChanged;

        public static readonly IKeywordFilterService.LogicEnum DEFAULT_LOGIC;
        public IKeywordFilterService.LogicEnum DefaultLogic => DEFAULT_LOGIC;

        public IParentMessenger ParentMessenger { get; private set; }

        public string VirtualListId => "virtual_list_checkbox";

        public bool IsForDocument => m_service.Kind == IKeywordFilterService.KindEnum.Document;

        public bool GroupSelectedByCategory => true;

        public IKeywordFilterItemsData KeywordsInterface => Keywords;

        public List<string> NavigationHeader { get; set; } = new List<string>();

        public List<string> NavigationKeyword { get; set; } = new List<string>();

        public List<string> SearchList { get; set; } = new List<string>();

        public List<bool> NavigationIsDoc { get; set; } = new List<bool>();

        /// <summary>
        /// For a document filter, the doc list is the checkbox list this filter edits and the
        /// segment list is the context's current one; for a segment filter, the roles swap.
        /// </summary>
        public List<KeywordSelectedData> SelectedDocKeywords => IsForDocument ? m_selectedKeywordContext.CheckboxDocKeywords : m_selectedKeywordContext.CurrentDocKeywords;

        public List<KeywordSelectedData> SelectedSegKeywords => IsForDocument ? m_selectedKeywordContext.CurrentSegKeywords : m_selectedKeywordContext.CheckboxSegKeywords;

        public FilterCheckBoxItemsData Keywords => m_data;

        public FilterCheckBox(IParentMessenger parentMessenger, IServiceProvider serviceProvider)
        {
            m_service = serviceProvider.GetService(typeof(IKeywordFilterService)) as IKeywordFilterService;
            m_selectedKeywordContext = serviceProvider.GetService(typeof(ISelectedKeywordContext)) as ISelectedKeywordContext;

            ParentMessenger = parentMessenger;
            m_data = new FilterCheckBoxItemsData(this);

        }

        /// <summary>
        /// Order matters: the logic is stored before the change check reads the context, and
        /// initialisation comes last.
        /// </summary>
        public void ChangeLogic()
        {
            SaveLogic();
            CheckIfKeywordsHaveChanged();
            InitIfNecessary();
        }

        public void InitIfNecessary()
        {
            if (m_isInit)
                return;
            m_isInit = true;
            // The reload runs on every service change, which also covers a service that is not
            // ready yet at the check below.
            m_service.OnFilterServiceChanged += async () => await LoadOrRefreshData();
            Keywords.SelectedChanged += CheckIfKeywordsHaveChanged;
            // Started without awaiting; progress shows only through MainState.
            if (m_service.IsReady)
                _ = LoadOrRefreshData();
        }

        public async Task LoadOrRefreshData()
        {
            MainState = IKeywordFilter.MainStateEnum.Loading;
            SaveLogic();
            try
            {
                // Only the other side's selection goes to the service: a document filter sends
                // segment paths with null document paths, and a segment filter does the reverse.
                var keywordData = new IKeywordFilterService.KeywordServiceData
                {
                    DocumentKeywords = IsForDocument ? null : SelectedDocKeywords.Select(kw => kw.FullPath).ToList(),
                    SegmentKeywords = IsForDocument ? SelectedSegKeywords.Select(kw => kw.FullPath).ToList() : null,
                    SearchList = SearchList,
                    NavigationHeader = NavigationHeader,
                    NavigationKeyword = NavigationKeyword,
                    NavigationIsDoc = NavigationIsDoc,
                    DocumentLogic = (UInt16)m_selectedKeywordContext.DocLogic,
                    SegmentLogic = (UInt16)m_selectedKeywordContext.SegLogic,
                };

                // LoadData re-ticks rows whose path was already selected, so a selection survives
                // a reload only for paths that are still present.
                await m_data.LoadData(m_service.GetKeywordFilterAsync<FilterCheckBoxItemData>, keywordData);


                MainState = IKeywordFilter.MainStateEnum.Ready;
            }
            catch(Exception ex)
            {
                HandleException(ex);
            }
        }

        public async Task<Guid> ResetSecurityToken()
        {
            return await ParentMessenger.ResetSecurityToken();
        }

        public void SendKeywords()
        {
            // Both selections and both logic values are always sent, not just the side this filter
            // edits.
            ParentMessenger.SendSelectedKeywords(DocKeywordsArray, SegKeywordsArray, (UInt16)m_selectedKeywordContext.DocLogic, (UInt16)m_selectedKeywordContext.SegLogic);
            SaveLastSendData();
        }

        /// <summary>
        /// Rows are not ticked here: InitKeyword only fills the lists, and the next LoadData ticks
        /// rows whose paths match. Pass reloadView to start that load now.
        /// </summary>
        public void SetStartingKeywords(string[] docList, string[] segList, bool initTargetKeywords, bool reloadView = false)
        {
            Keywords.ClearSelectedKeywords();
            Keywords.InitKeyword(docList, segList, initTargetKeywords);
            if (initTargetKeywords)
                SaveLogic();
            SaveLastSendData();

            if (reloadView)
                _ = LoadOrRefreshData();
        }

        public void SelectKeywords(string[][] keywords, bool replaceKeyword)
        {
            if (replaceKeyword)
                Keywords.ClearSelectedKeywords();
            // Each segment array is joined with SEPARATOR into one full path. Toggling unticks a
            // keyword that is already ticked unless replaceKeyword cleared the selection first,
            // and a path with no single matching row is ignored.
            foreach(string[] kw in keywords)
                Keywords.ToggleKeywordSelection(new KeywordSelectedData(string.Join(IKeywordFilterService.SEPARATOR, kw)));
            // Sent at once, whereas plain checkbox clicks only update the can-send state through
            // SelectedChanged.
            SendKeywords();
        }

        public void InitContext(string[] navigationHeaders, string[] navigationKeywords, bool[] navigationIsDoc, string[] searchList)
        {
            // The arrays are copied into lists. Nothing is reloaded here, so the new context
            // reaches the service only on the next LoadOrRefreshData.
            NavigationHeader = navigationHeaders.ToList();
            NavigationKeyword = navigationKeywords.ToList();
            NavigationIsDoc = navigationIsDoc.ToList();
            SearchList = searchList.ToList();
            CheckIfKeywordsHaveChanged();
        }

        /// <summary>
        /// A FilterWSException maps Disconnected and NoAccessRights to their own states. Any other
        /// error kind, and any other exception type, gives OddError.
        /// </summary>
        private void HandleException(Exception ex)
        {
            if(ex is FilterWSException fex)
            {
                switch(fex.Error)
                {
                    case FilterWSException.ErrorKind.Disconnected:
                        MainState = IKeywordFilter.MainStateEnum.Disconnected;
                        break;
                    case FilterWSException.ErrorKind.NoAccessRights:
                        MainState = IKeywordFilter.MainStateEnum.NoAccess;
                        break;
                    default:
                        MainState = IKeywordFilter.MainStateEnum.OddError;
                        break;
                }
            }
            else
            {
                MainState = IKeywordFilter.MainStateEnum.OddError;
            }
        }

        private string[] DocKeywordsArray => SelectedDocKeywords.Select(x => x.FullPath).ToArray();
        private string[] SegKeywordsArray => SelectedSegKeywords.Select(x => x.FullPath).ToArray();

        private void CheckIfKeywordsHaveChanged()
        {
            // The context receives the event itself and decides whether to raise it.
            m_selectedKeywordContext.CheckIfContextChanged(OnCanSendKeywordsChanged);
        }

        private void SaveLastSendData()
        {
            m_selectedKeywordContext.SaveLastSendData(OnCanSendKeywordsChanged);
        }

        /// <summary>
        /// Writes DEFAULT_LOGIC into the shared context for the side this filter edits, overwriting
        /// any logic set there before.
        /// </summary>
        private void SaveLogic()
        {
            if (m_service.Kind == IKeywordFilterService.KindEnum.Document)
                m_selectedKeywordContext.DocLogic = DEFAULT_LOGIC;
            else
                m_selectedKeywordContext.SegLogic = DEFAULT_LOGIC;
        }
    }
}
