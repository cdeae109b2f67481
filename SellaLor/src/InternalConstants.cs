/*
 * Holds the REST endpoint paths, query parameter names and fixed query values for the server's
 * API, all as compile-time constants grouped by area: authentication, agents, data sources and
 * their uploads, streams, users, groups, pages, cards and rendering. Most URL entries are
 * string.Format templates whose numbered placeholders are filled by argument index, so argument
 * order matters. string.Format does no URL encoding, so values land in the path or query exactly
 * as passed. Some paths start without a leading slash and some already carry a query string, so
 * code that joins or extends them must handle both forms.
 */
namespace SellaLor
{
    /// <summary>
    /// Because the class is internal static, these values are reachable only inside this assembly
    /// and the class cannot be instantiated.
    /// </summary>
    internal static class InternalConstants
    {
        #region Urls

        //
        // Authentication related URLs
        //

        public const string LoginUrl = "/api/content/v2/authentication";
        /// <summary>
        /// The authentication paths have no placeholders, so they are used as they stand; passing
        /// one through string.Format would return it unchanged.
        /// </summary>
        public const string AuthenticationUrl = "/api/domoweb/auth/login";
        public const string SendTwoFactorAuthEmailUrl = "/api/identity/v1/authentication/twoFactorEmail";
        public const string ValidateTwoFactorAuthUrl = "/api/domoweb/auth/validateTwoFactor";
        public const string CurrentUserAuthoritiesUrl = "/api/authorization/v1/authorities/me";

        //
        // Agent related URLs
        //

        public const string AgentsUrl = "/api/data/v1/onboard/agents";
        /// <summary>
        /// In the agent templates {0} fills the segment after agents/ and {1}, where present, the
        /// job or log segment: Format(AgentJobItemUrl, 7, 3) gives
        /// /api/data/v1/onboard/agents/7/jobs/3.
        /// </summary>
        public const string AgentUrl = "/api/data/v1/onboard/agents/{0}";
        public const string AgentJobsUrl = "/api/data/v1/onboard/agents/{0}/jobs";
        public const string AgentJobItemUrl = "/api/data/v1/onboard/agents/{0}/jobs/{1}";
        public const string AgentJobConfigUrl = "/api/data/v1/onboard/agents/{0}/jobs/{1}/config";
        public const string AgentStartUrl = "/api/data/v1/onboard/agents/{0}/start";
        public const string AgentLogUrl = "/api/data/v1/onboard/agents/{0}/logs/{1}";
        /// <summary>
        /// This template text is identical to AgentJobConfigUrl, so either constant builds the same
        /// path.
        /// </summary>
        public const string AgentConfigUrl = "/api/data/v1/onboard/agents/{0}/jobs/{1}/config";
        /// <summary>
        /// Unlike most entries, these execution, schedule and notification templates begin without
        /// a leading slash, so whatever joins them to a base address must accept both forms.
        /// </summary>
        public const string AgentExecutionUrl = @"api/data/v1/onboard/agents/{0}/jobs/{1}/executions";
        public const string AgentScheduleUrl = @"api/data/v1/onboard/agents/{0}/jobs/{1}/schedule";
        /// <summary>
        /// Recipients are inserted into the query string verbatim, so any escaping has to happen
        /// before formatting.
        /// </summary>
        public const string AgentErrorExecutionNotificationsUrl = @"api/social/v3/messages/melletraWrapperNew:workbenchExecutionError/send?recipients={0}&melletraOnly=false";
        /// <summary>
        /// Placeholders are matched by index, not by where they appear:
        /// Format(AgentSuccessExecutionNotificationsUrl, "r", "X") yields
        /// api/social/v3/messages/melletraWrapperNew:workbenchExecutionSuccessX/send?recipients=r&amp;melletraOnly=false,
        /// so the second argument is a suffix on the message key and may be empty.
        /// </summary>
        public const string AgentSuccessExecutionNotificationsUrl = @"api/social/v3/messages/melletraWrapperNew:workbenchExecutionSuccess{1}/send?recipients={0}&melletraOnly=false";
        public const string AgentJobsDisabledNotificationsUrl = @"api/social/v3/messages/melletraWrapperNew:workbenchJobsDisabled/send?recipients={0}&melletraOnly=false";
        public const string AgentShouldAutoUpdateUrl = @"/api/data/v1/onboard/agents/shouldAutoUpdate";

        /// <summary>
        /// These are query parameter names kept apart from the path templates; AgentsUrl has no
        /// query string of its own, so the first parameter added needs a '?'.
        /// </summary>
        public const string AgentsParamName = "name";
        public const string AgentsParamType = "type";
        public const string AgentsParamLimit = "limit";

        //
        // Card related Urls
        //          

        public const string CardKpiEditUrl = "/api/content/v1/cards/kpi/edit";
        /// <summary>
        /// {0} fills the segment after kpi/, while CardKpiEditUrl above takes no argument.
        /// </summary>
        public const string CardKpiUrl = "/api/content/v1/cards/kpi/{0}";

        // 
        // Datasource related URLs
        //

        public const string DatasourcesV2Url = "/api/data/v2/datasources";
        /// <summary>
        /// The v2 and v3 data source paths differ only in their version segment, and the singular
        /// forms take the data source as {0}.
        /// </summary>
        public const string DatasourceV2Url = "/api/data/v2/datasources/{0}";
        public const string DatasourcesV3Url = "/api/data/v3/datasources";
        public const string DatasourceV3Url = "/api/data/v3/datasources/{0}";
        public const string DatasourcePropertiesV3Url = "/api/data/v3/datasources/{0}/properties";
        /// <summary>
        /// The owners and display-type paths sit under datasources/filters, so they have no
        /// identifier placeholder.
        /// </summary>
        public const string DatasourceOwnersV3Url = "/api/data/v3/datasources/filters/owners";
        public const string DatasourceTypesV3Url = "/api/data/v3/datasources/filters/displaytypes";

        /// <summary>
        /// The upload templates share the prefix datasources/{0}/uploads/{1}, so the same two
        /// values must reach the parts, commit and abort forms; parts adds {2}:
        /// Format(DatasourceV3UploadPartsUrl, "ds", "u", 2) gives
        /// /api/data/v3/datasources/ds/uploads/u/parts/2.
        /// </summary>
        public const string DatasourceV3UploadsUrl = "/api/data/v3/datasources/{0}/uploads";
        public const string DatasourceV3UploadPartsUrl = "/api/data/v3/datasources/{0}/uploads/{1}/parts/{2}";
        public const string DatasourceV3UploadCommitUrl = "/api/data/v3/datasources/{0}/uploads/{1}/commit";
        public const string DatasourceV3UploadAbortUrl = "/api/data/v3/datasources/{0}/uploads/{1}/abort";

        /// <summary>
        /// The export goes through the query service path, while the data-version download uses the
        /// v2 data sources path with two indexes.
        /// </summary>
        public const string DatasourceDataDownloadUrl = @"/api/query/v1/execute/export/{0}";
        public const string DatasourceDataDownloadVersionUrl = "/api/data/v2/datasources/{0}/dataversions/{1}";
        public const string DatasourceVersionDetailsUrl = @"/api/data/v3/datasources/{0}/dataversions/details";
        public const string DatasourceIndexStatusUrl = @"/api/data/v3/datasources/{0}/indexes/{1}/statuses";
        public const string DatasourceSchemaUpdateUrl = "/api/data/v2/datasources/{0}/schemas";
        /// <summary>
        /// DatasourceSchemasUrl, DatasourceResetUrl and DataVersionStatusUrl start without a
        /// leading slash.
        /// </summary>
        public const string DatasourceSchemasUrl = @"api/data/v2/datasources/{0}/schemas/{1}";
        /// <summary>
        /// norows=true is already in the query string, so a further parameter must be appended with
        /// '&amp;', not '?'.
        /// </summary>
        public const string DatasourceResetUrl = "api/data/v2/datasources/{0}/dataversions?norows=true";
        public const string DatasourceOwnerUrl = "/api/data/v2/datasources/{0}/responsibleUsers";

        public const string DataVersionStatusUrl = @"api/data/v2/datasources/{0}/dataversionstatuses/{1}";

        /// <summary>
        /// Three indexed values fill the query: {0} the dataSourceId, {1} days here or limit in the
        /// next template, and {2} tz, each inserted unescaped.
        /// </summary>
        public const string DataHistorySummaryUrl = @"api/data/v1/onboard/imports/history/summary?dataSourceId={0}&days={1}&tz={2}";
        public const string DataHistoryUrl = @"api/data/v2/onboard/imports/history?dataSourceId={0}&limit={1}&tz={2}";
        public const string DataQueryUrl = "api/data/v2/datasources/{0}/data";
        /// <summary>
        /// dataunchanged=true is already set; like DatasourceResetUrl, this targets the
        /// dataversions collection of data source {0}.
        /// </summary>
        public const string DatasourceUnchangedNotificationUrl = @"api/data/v2/datasources/{0}/dataversions?dataunchanged=true";
        /// <summary>
        /// Unlike the /api paths, this one begins at /dataaccess, and kpiId is passed as a query
        /// value.
        /// </summary>
        public const string DatasourceByKpi = @"/dataaccess/loaddatasourcesummary?kpiId={0}";
        public const string DatasourceForSumo = "/api/content/v1/cards/{0}/data/sumo";
        public const string ChangeDatasource = "/api/content/v1/cards/{0}/datasource/{1}";
        /// <summary>
        /// The policy path requests associations and filters through its options value; create and
        /// update share the filter-groups prefix, and update adds the group as {1}.
        /// </summary>
        public const string DatasourcePdpPolicyUrl = "/api/query/v1/data-control/{0}/filter-groups?options=load_associations,load_filters";
        public const string DatasourcePdpEnabledUrl = "/api/query/v1/data-control/{0}";
        public const string DatasourcePdpCreateUrl = "/api/query/v1/data-control/{0}/filter-groups";
        public const string DatasourcePdpUpdateUrl = "/api/query/v1/data-control/{0}/filter-groups/{1}";

        public const string DatasourceAccountsUrl = "/api/data/v2/datasources/providers";

        /// <summary>
        /// These are parameter names and fixed values for data source queries; all are text, so
        /// DatasourcesParamTrue is the string "true", not a bool.
        /// </summary>
        public const string DatasourcesParamDisplayType = "displayType";
        public const string DatasourcesParamOwner = "ownerId";
        public const string DatasourcesParamLimit = "limit";
        public const string DatasourcesParamOffset = "offset";
        public const string DatasourcesParamNameLike = "nameLike";
        public const string DatasourcesParamOrderBy = "orderBy";
        /// <summary>
        /// The deleteMethod name pairs with the value HARD defined just below.
        /// </summary>
        public const string DatasourcesParamDeleteMethod = "deleteMethod";
        public const string DatasourcesParamDeleteMethodHard = "HARD";
        public const string DatasourcesParamLimitToIndexed = "limitToIndexed";
        public const string DatasourcesParamIncludeHeader = "includeHeader";
        public const string DatasourcesParamLatest = "latest";
        public const string DatasourcesParamNone = "none";
        public const string DatasourcesParamTrue = "true";
        public const string DatasourcesParamFalse = "false";
        /// <summary>
        /// APPEND and REPLACE are upper-case text matching the member names of the UpdateMethods
        /// enum.
        /// </summary>
        public const string DatasourcesParamAppend = "APPEND";
        public const string DatasourcesParamReplace = "REPLACE";

        /// <summary>
        /// These are index status names held as text, nine in all, from COORDINATING through
        /// CANCELLED.
        /// </summary>
        public const string DatasourcesIndexStatusCoordinating = "COORDINATING";
        public const string DatasourcesIndexStatusPending = "PENDING";
        public const string DatasourcesIndexStatusProcessing = "PROCESSING";
        public const string DatasourcesIndexStatusError = "ERROR";
        public const string DatasourcesIndexStatusSuccess = "SUCCESS";
        public const string DatasourcesIndexStatusSkipped = "SKIPPED";
        public const string DatasourcesIndexStatusExporting = "EXPORTING";
        public const string DatasourcesIndexStatusExportToDatahub = "EXPORT_TO_DATAHUB";
        public const string DatasourcesIndexStatusCancelled = "CANCELLED";

        //
        // Dataflows
        //
        public const string DataFlowsUrl = "/api/dataprocessing/v2/dataflows";

        //
        // Publication Group URLs
        //
        public const string PublicationGroupsUrl = "/api/content/v1/saasaas/admin/getSpec?id={0}";

        /// <summary>
        /// Delete takes the id in its query string, while the create constant points at updateSpec
        /// and has no placeholder.
        /// </summary>
        public const string DeletePublicatonGroupUrl = @"/api/content/v1/saasaas/admin/deleteSpec?id={0}";
        public const string CreatePublicatonGroupUrl = @"/api/content/v1/saasaas/admin/updateSpec";

        //
        // Dataset Limits
        //

        public const long DatasourcesEndpointBatchSize = 50;

        //
        // Streams related URLs
        //
        public const string StreamCreateMultiPart = "/api/data/v1/streams/{0}/executions/{1}/multi-part";
        /// <summary>
        /// Stream templates use {0} for the stream and {1} for the execution; part uploads add {2},
        /// and StreamExecutionUrl already carries initUpload=false.
        /// </summary>
        public const string StreamExecutionAbortUrl = "/api/data/v1/streams/{0}/executions/{1}/abort";
        public const string StreamExecutionCommitUrl = "/api/data/v1/streams/{0}/executions/{1}/commit";
        public const string StreamExecutionIdUrl = "/api/data/v1/streams/{0}/executions/{1}";
        public const string StreamExecutionUrl = "/api/data/v1/streams/{0}/executions?initUpload=false";
        public const string StreamIdUrl = "/api/data/v1/streams/{0}";
        /// <summary>
        /// q and fields are inserted unescaped, so search text containing '&amp;', '=' or spaces
        /// must be encoded before formatting.
        /// </summary>
        public const string StreamSearchUrl = "/api/data/v1/streams/search?q={0}&fields={1}";
        public const string StreamUploadPartUrl = "/api/data/v1/streams/{0}/executions/{1}/part/{2}";
        public const string StreamUrl = "/api/data/v1/streams?fields={0}";


        //
        // Feature Switch URLs
        //

        public const string CheckFeatureSwitchUrl = "/api/content/v3/features/{0}?featureBy={1}";

        //
        // Provider API URLs
        //
        public const string DataProviderTypes = "/api/data/v1/providers";

        //
        // User related URLs
        //
        public const string UserCurrentUrl = @"/api/content/v2/users/me";
        /// <summary>
        /// The user paths mix content v1, v2 and v3; CreateUserItem takes sendNotification as {0},
        /// and a bool argument formats as True or False.
        /// </summary>
        public const string UserCurrentEnvironmentUrl = @"/api/content/v1/mobile/environment";
        public const string UserCollection = @"/api/content/v2/users";
        public const string UserItem = @"/api/content/v3/users/{0}";
        public const string CreateUserItem = @"/api/content/v3/users?sendNotification={0}";
        public const string UpdateUserItem = @"/api/content/v3/users";
        /// <summary>
        /// The three datakey paths start without a leading slash; the delete form takes the datakey
        /// as {0} and the users list as a single pre-joined {1} string.
        /// </summary>
        public const string UserDataAccessRequest = @"api/data/v2/onboard/agents/datakey/{0}/useraccess";
        public const string UserDataAccessCreate = @"api/data/v2/onboard/agents/datakey";
        public const string UserDataAccessDelete = @"api/data/v2/onboard/agents/datakey/{0}?users={1}";
        public const string DeleteUser = @"/domosaas/users/{0}";

        //
        // User access groups
        //
        public const string UserAccessUrl = "/api/content/v1/access/users/{0}";

        //
        // Groups URLs
        //
        public const string GroupCollectionUrl = "/api/content/v2/groups";
        /// <summary>
        /// Adding and removing a member use different paths, user and removeuser, both with the
        /// group as {0} and the user as {1}.
        /// </summary>
        public const string GroupUrl = "/api/content/v2/groups/{0}";
        public const string GroupUserUrl = "/api/content/v2/groups/{0}/user/{1}";
        public const string GroupDeleteUserUrl = "/api/content/v2/groups/{0}/removeuser/{1}";

        //
        // Page Owner URLs
        //
        public const string PageOwnerUrl = "/api/content/v1/pages/{0}/owner";

        // 
        // Pages URLs
        //
        public const string PagesUrl = "/api/content/v1/pages/navigation";
        public const string PagesDetailUrl = "/api/content/v1/pages/{0}";
        public const string PagesCreationUrl = "/api/content/v1/pages";
        /// <summary>
        /// Every page identifier goes into the single pageIds value, so the caller joins them into
        /// one string first; this path also lacks a leading slash.
        /// </summary>
        public const string PageDeletionUrl = @"api/content/v1/pages/bulk?pageIds={0}";
        public const string PagePromotionUrl = "/api/content/v1/pages/{0}/promote";
        /// <summary>
        /// Demotion takes a second index {1} that promotion does not.
        /// </summary>
        public const string PageDemotionUrl = "/api/content/v1/pages/{0}/demote/{1}";
        public const string PageFiltersUrl = "/api/content/v1/pages/{0}/analyzer/load";
        /// <summary>
        /// This text is identical to PageAccessList further down.
        /// </summary>
        public const string PageAccessUrl = "/api/content/v1/share/accesslist/page/{0}?expandUsers=false";

        //
        // Cards URLs
        //

        public const string CardRemovalFromPageUrl = "/api/content/v1/pages/{0}/cards/{1}";
        /// <summary>
        /// Card paths take the card as {0}; CardRemovalFromPageUrl is the exception, with the page
        /// first and the card second.
        /// </summary>
        public const string CardUpdateUrl = "/api/content/v1/cards/{0}";
        public const string CardMoveUrl = "/api/content/v1/cards/{0}/move";
        public const string CardResponsibleUserUrl = @"/api/content/v1/cards/{0}/responsibleUser";
        public const string CardPagesUrl = @"/api/content/v1/cards/{0}/pages";
        public const string CardsOnPageUrl = "/api/content/v1/pages/{0}/cards?parts=metadata";
        /// <summary>
        /// This path starts without a leading slash.
        /// </summary>
        public const string PublicationGroupSummaryUrl = "api/content/v1/stacks/{0}";
        /// <summary>
        /// CardsGet fixes parts=metadata, CardsGetGeneric takes parts as {1}, and the data-source
        /// and publication-group forms fix their own part lists; urns is one string in each.
        /// </summary>
        public const string CardsGet = @"/api/content/v1/cards?urns={0}&parts=metadata";
        public const string CardsGetGeneric = @"/api/content/v1/cards?urns={0}&parts={1}";
        public const string CardsDataSourcesGet = @"/api/content/v1/cards?urns={0}&parts=datasources";
        public const string CardsFromPublicationGroupGet = @"/api/content/v1/cards?urns={0}&parts=owner,problems,metadata,metadataOverrides,subscriptions,domoapp,masonData";
        public const string CardGetDataSet = "/api/content/v1/charts/{0}?parts=dataSource";

        //
        // Badges related constants.
        //
        public const string BadgesUrl = @"/api/content/v2/badges?ids={0}";
        public const string BadgeUrl = @"/api/content/v2/badges/{0}";

        //
        // Buzz URLs
        //
        public const string BuzzChannelsUrl = "/api/buzz/v1/channels/";
        public const string BuzzCommentUrl = "/api/buzz/v1/channels/{0}/messages?mentionsGrantPermission=true";

        //
        // Data File URLs
        //
        public const string DataFileDetails = @"/api/data/v1/data-files/{0}/details";

        //
        // Card Image/Thumbnail URLs
        //
        public const string DocCardAsImage = @"/api/content/v1/doc-previews/{0}/{1}/PNG?page=1&width={2}";
        /// <summary>
        /// V1 takes width and height as {1} and {2}: Format(ChartCardAsImageV1, 9, 400, 300) gives
        /// /api/content/v1/charts/9?parts=image,summary&amp;width=400&amp;height=300. V2 takes a
        /// single size value, and the doc preview fixes page=1.
        /// </summary>
        public const string ChartCardAsImageV1 = @"/api/content/v1/charts/{0}?parts=image,summary&width={1}&height={2}";
        public const string ChartCardAsImageV2 = @"/api/content/v1/charts/{0}/image?size={1}";
        public const string ChartCardAsFilteredImage = @"/api/content/v1/charts/{0}?parts=image,summary";
        public const string RenderCard = @"/api/content/v1/cards/kpi/{0}/render?parts=image,summary";
        public const string ChartCardSummary = @"/api/content/v1/cards/kpi/{0}/render?parts=summary";

        /* TABLE CARD */
        public const string TableCardAsHtml = @"/api/content/v1/charts/{0}";
        public const string TableCardAsHtmlV2 = @"/api/content/v1/charts/{0}?parts=graph,summary";
        /// <summary>
        /// The size values are joined by colons: Format(TableCardAsHtmlWithSize, 5, 800, 600)
        /// yields /api/content/v1/charts/5?size=details:800:600.
        /// </summary>
        public const string TableCardAsHtmlWithSize = @"/api/content/v1/charts/{0}?size=details:{1}:{2}";
        public const string TableCardAsHtmlWithSizeV2 = @"/api/content/v1/charts/{0}?parts=graph,summary&size=details:{1}:{2}";
        /// <summary>
        /// Unlike the neighbouring templates, this one uses the content v2 cards/render path.
        /// </summary>
        public const string ChartCardAsSvg = @"/api/content/v2/cards/render/{0}";
        public const string RenderTableCardAsHtml = @"/api/content/v1/cards/kpi/{0}/render?parts=graph,summary";
        public const string RenderTableCardSummary = @"/api/content/v1/cards/kpi/{0}/render?parts=summary";
        /* END TABLE CARD */

        //
        // API Tokens URLs
        //
        public const string CreateUserApiToken = "/api/data/v1/accesstokens";
        public const string ServerAuthentication = "/api/identity/v1/authentication/method";
        public const string UpdateUserPassword = "/api/identity/v1/password";
        /// <summary>
        /// value is the only placeholder and is inserted unescaped.
        /// </summary>
        public const string DirectSignOnList = "/api/content/v3/users/directSignOn?value={0}";
        public const string CardTemplatesUrl = @"/api/content/v1/cards/template?urns={0}";

        //
        // Content Management URLs
        //
        public const string ContentManagmentUrl = "https://labs.contentservice.example";
        public const string CardReplicationApi = "/api/v1/contentmanagement/cards/replicate";
        public const string CardSyncApi = "/api/v1/contentmanagement/cards/sync";
        public const string CardDeleteApi = "/api/v2/badges/{0}";
        public const string CardBulkUrl = "/api/content/v1/cards/bulk?cardIds={0}";
        public const string UserReplicationApi = "/api/v1/contentmanagement/users/replicate";

        /// <summary>
        /// 86400000 equals 24 × 60 × 60 × 1000, which is one day if read as milliseconds.
        /// </summary>
        public const int DefaultHttpRequestTimeout = 86400000;
        #endregion

        /// <summary>
        /// The socket, authenticate and push-trigger paths all take the agent as {0}.
        /// </summary>
        public const string AgentPusherSocketUrl = "/api/data/v1/onboard/agents/{0}/socket";
        public const string AgentPusherAuthorizerUrl = "/api/data/v1/onboard/agents/{0}/authenticate";
        public const string AgentPusherTriggerUrl = "/api/data/v1/onboard/agents/{0}/triggerPush";
        public const string DataFileUploadUrl = "/api/data/v1/data-files";
        /// <summary>
        /// sendEmail=false is fixed in the query string.
        /// </summary>
        public const string ShareContentUrl = "/api/content/v1/share?sendEmail=false";

        public const string PageAccessList = "/api/content/v1/share/accesslist/page/{0}?expandUsers=false";
        public const string BadgeAccessList = "/api/content/v1/share/accesslist/badge/{0}?expandUsers=false";

        /// <summary>
        /// This is a fixed customer-state path with no placeholder.
        /// </summary>
        public const string CustomerFiscalCalendar = "/api/content/v1/customer-states/melletra.calendar.tablename";

        /// <summary>
        /// The admin summaries page through results with limit as {0} and skip as {1}:
        /// Format(PageAdminSummary, 50, 100) gives
        /// /api/content/v1/pages/adminsummary?limit=50&amp;skip=100.
        /// </summary>
        public const string PageAdminSummary = "/api/content/v1/pages/adminsummary?limit={0}&skip={1}";
        public const string CardAdminSummary = "/api/content/v1/cards/adminsummary?limit={0}&skip={1}";
    }
}
