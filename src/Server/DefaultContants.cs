/*
 * Default values: two level limits, four JSON documents kept as verbatim strings, a key name and a
 * list of offer ids. Inside the verbatim strings each doubled quote stands for one quote in the
 * JSON text. Edits must keep the quotes doubled, or the literal will end early and fail to
 * compile.
 */
namespace Server
{
	public static class DefaultContants
	{
		/// <summary>
		/// These are compile-time constants, so any assembly that uses them copies the value in,
		/// and changing them requires those users to be rebuilt.
		/// </summary>
		public const int MAX_AVAILABLE_LEVEL = 899;
		public const int TUTORIAL_LAST_LEVEL = 9;
		/// <summary>
		/// A full server-style reply: a response object with the user block u, progress p, items i,
		/// offers of and more, plus an md5 key beside it at the top level. Each offer in of is
		/// keyed by its id and repeats it in i. Every id listed in ofl.l (1011, 1012, 1013, 1014,
		/// 1000), and ofl.s, is among those keys. Prices and counts in pm.hard are strings, while
		/// prices in of are numbers.
		/// </summary>
		public const string DEFAULT_AI = @"{""response"":{""pl"":[],""u"":{""h"":2,""g"":2200,""m"":0,""k"":0,""e"":50,""et"":1519724350,""me"":50,""rt"":1519724350,""lt"":1519724359,""t"":{},""sg"":[],""bo"":[],""ua"":[],""us"":[],""ul"":[{""14"":[1,1,0]}],""ie"":0,""x"":0,""ni"":"""",""nn"":"""",""tr"":0},""p"":{""m"":[],""bm"":[],""c"":0,""b"":0,""ch"":[{""s"":1,""i"":0}],""ce"":[],""e"":0,""d"":-1},""t"":{},""g"":[],""fe"":false,""pa"":false,""ur"":[],""da"":false,""oi"":[],""i"":{""1"":{""c"":3},""2"":{""c"":3},""7"":{""c"":3},""202"":{""c"":1}},""aa"":[],""of"":{""1000"":{""i"":1000,""pt"":""hard"",""t"":""Superbucks for Special Offer"",""p"":9.99,""op"":184,""r"":{""1"":{""money"":212}}},""1001"":{""i"":1001,""pt"":""hard"",""t"":""Superbucks for Special Offer"",""p"":19.99,""op"":500,""r"":{""1"":{""money"":575}}},""1002"":{""i"":1002,""pt"":""hard"",""t"":""Superbucks for Special Offer"",""p"":35.99,""op"":1040,""r"":{""1"":{""money"":1200}}},""1003"":{""i"":1003,""pt"":""money"",""t"":""A bunch of all at a time!"",""p"":79,""d"":75,""op"":320,""r"":{""1"":{""30999"":80},""2"":{""gold"":150000},""3"":{""202"":5}}},""1004"":{""i"":1004,""pt"":""hard"",""t"":""Max Pack of Groceries"",""p"":0.49,""d"":0,""at"":300,""op"":1,""r"":[]},""1008"":{""i"":1008,""pt"":""hard"",""ls"":14,""t"":""Starter Pack"",""p"":1.99,""at"":86400,""op"":70,""r"":{""1"":{""gold"":30000},""2"":{""money"":50},""3"":{""nt"":3600}}},""1011"":{""i"":1011,""pt"":""hard"",""t"":""Super Pack of 40 Superbucks!"",""p"":0.99,""d"":66,""op"":2.49,""r"":{""1"":{""money"":40}}},""1012"":{""i"":1012,""pt"":""hard"",""t"":""Hot Offer!"",""p"":2.99,""d"":60,""op"":7.49,""r"":{""1"":{""money"":60}}},""1013"":{""i"":1013,""pt"":""hard"",""t"":""Super Pack of 80 Superbucks!"",""p"":2.99,""d"":40,""op"":4.99,""r"":{""1"":{""money"":80}}},""1014"":{""i"":1014,""pt"":""hard"",""t"":""Super Pack of 160 Superbucks!"",""p"":3.49,""d"":40,""op"":8.69,""r"":{""1"":{""money"":160}}}},""ofl"":{""l"":[1011,1012,1013,1014,1000],""s"":1011},""sm"":false,""pm"":{""soft"":{""30998"":{""count"":10,""type"":""ask""},""30999"":{""price"":0.5,""count"":2,""type"":""""}},""hard"":{""13"":{""price"":""2.49"",""count"":""100"",""type"":""add"",""title"":""+100 Groceries""},""16"":{""price"":""0.49"",""count"":""3600"",""type"":""infinity"",""title"":""+1h Unlimited""},""17"":{""price"":""1.29"",""count"":""10800"",""type"":""infinity"",""title"":""+3h Unlimited""}}},""ap"":{""rh"":[],""sh"":[],""ht"":0,""rl"":[]},""su"":-1881859,""q"":{""q"":{""a"":0,""m"":{""c"":0,""g"":0}}},""a"":{""a"":[],""b"":[],""c"":[],""d"":0,""mai"":1,""ai"":0},""m"":[],""vq"":[],""bk"":{""c"":1}},""md5"":""95864a3125b73aabc8842dcd58a46caf""}";
		/// <summary>
		/// Holds two objects. init is a flat map of settings in which some numeric settings are
		/// strings (SECONDS_TO_MARGE_PROGRESS, MERGE_AFTER_LVL_END) and others are numbers
		/// (TEST_MODE, SESSION). auth holds only ofl, ur, vq, ap, a and m, all keys also found in
		/// DEFAULT_AI's response. The spaces after some commas are ignored by JSON parsers.
		/// </summary>
		public const string DEFAULT_FLASHVARS = @"{""init"":{""USER_ID"":"""",""AUTH_KEY"":"""",""REQUEST_URL"":""https://api.game.example"",    ""STAT_URL"":""https://api.game.example/stat/"",    ""URL_FOR_LOGGING"":""https://api.game.example/mo/lo"",    ""RESPONSE_MAX_TIME"":0,""DEFAULT_ATTEMPTS_LOAD"":0,""REDIRECT_URI"":""https://apps.facebook.com/sample-game/"",    ""PERMS"":"""",""VERSION_OFFERS"":""1.0.0"",""ACTIVE_CLIENT_VERSION"":""0.0.0"",""GAME_LINK"":""https://apps.facebook.com/sample-game/"",    ""STATISTIC_SERVER"":""https://metrics.analytics.example/analytic/event/receivetest/"",""REGISTER_TIME"":"""",""VERSION"":""1.0.0"",""TEST_MODE"":0,""APP_ID"":""YOUR_FACEBOOK_APP_ID"",""GROUP_ID"":""YOUR_FACEBOOK_GROUP_ID"",""SOCIAL_NETWORK"":""FB"",""SESSION"":0,""HOST"":""test.game.example"",""IS_REGISTER"":true,""HTTP_SERVER_UNIXTIME"":1519650084,""INSIDE_ANALYTIC_VERSION"":""7"",""STATISTIC_SERVER_DB"":10,""REPORT_ERROR_LINK"":""https://www.facebook.com/sample-game-community/"",""DEV2DEV_KEY"":""YOUR_DEVTODEV_KEY"",""GAME_GUID"":"""",""ANALYTIC_GAME_NAME"":""KitchenRestaurant2"",""ANALYTIC_PLATFORM_NAME"":"""",""SOCIAL_USER_ID"":"""",""CURRENT_TIME"":"""",""CURRENT_TIMESTAMP"":1519657284,""GROUP_LINK"":""https://www.facebook.com/sample-game-community/"",""DOMAIN"":""game.example"",""SECONDS_TO_MARGE_PROGRESS"":""30"",""MERGE_AFTER_LVL_END"":""1""},""auth"":{""ofl"":{},""ur"":[],""vq"":[], ""ap"":{""rh"":[],""sh"":[],""ht"":1519682400,""rl"":[]},""a"":{""a"":[],""b"":[],""c"":[],""d"":0,""mai"":1,""ai"":0},""m"":[]}}";
		/// <summary>
		/// A saved progress document shaped differently from DEFAULT_AI. Item counts sit under i.i
		/// next to an e list rather than directly under i, and g, t and ur each wrap their content
		/// in one more object. The item counts themselves (ids 1, 2 and 7 at 3, id 202 at 1) match
		/// DEFAULT_AI.
		/// </summary>
		public const string DEFAULT_PROGRESS = @"{""u"":{""h"":2,""g"":2200,""m"":0,""k"":0,""e"":50,""et"":1519216276,""me"":50,""lt"":1519216273,""t"":{""gf1"":[101]},""vq"":[],""ua"":[],""ul"":[],""sg"":[],""td"":[],""ie"":0,""x"":0,""ni"":"""",""nn"":"""",""tr"":0,""d"":0,""dr"":0,""drt"":1519164000,""v"":[],""y"":""1988-03-08"",""p"":0,""dl"":[],""gu"":""f458c5a8-f856-4f56-8ed1-4fbd5bc91cd8"",""ggu"":"""",""a"":null,""f"":null,""c"":[]},""p"":{""m"":[],""bm"":[],""c"":0,""b"":0,""ch"":[{""s"":1,""i"":0}],""ce"":[],""e"":0,""d"":0},""g"":{""g"":[]},""t"":{""t"":{}},""i"":{""e"":[],""i"":{""1"":{""c"":3},""2"":{""c"":3},""7"":{""c"":3},""202"":{""c"":1}}},""ur"":{""u"":[]},""pr"":{""u"":[]}}";
		
		/// <summary>
		/// A JSON array of four sample friend records, each with id, firstname, lastname, imageUrl,
		/// bigImageUrl, gender and birthday, all stored as strings, including id and gender. The
		/// line breaks and indentation are part of the string but are only whitespace to a JSON
		/// parser.
		/// </summary>
		public const string DEFAULT_USERS = @"[{ ""id"":""5873"", 
                                        ""firstname""   : ""Alex"",
                                        ""lastname""   : ""Sample"",
                                        ""imageUrl""   : ""https://avatars.example/user1.jpg"",
                                        ""bigImageUrl""   : ""https://avatars.example/user1.jpg"",
                                        ""gender""   : ""1"",
                                        ""birthday""   : ""1.4.1986""}, 
                                        { ""id"":""1488"", 
                                        ""firstname""   : ""Max"",
                                        ""lastname""   : ""Tester"",
                                        ""imageUrl""   : ""https://avatars.example/user2.jpg"",
                                        ""bigImageUrl""   : ""https://avatars.example/user2.jpg"",
                                        ""gender""   : ""1"",
                                        ""birthday""   : ""1.4.1986""},
                                        { ""id"":""6666"", 
                                        ""firstname""   : ""Sam"",
                                        ""lastname""   : ""Demo"",
                                        ""imageUrl""   : ""https://avatars.example/user3.jpg"",
                                        ""bigImageUrl""   : ""https://avatars.example/user3.jpg"",
                                        ""gender""   : ""1"",
                                        ""birthday""   : ""1.4.1986""},
                                        { ""id"":""4222"", 
                                        ""firstname""   : ""Kim"",
                                        ""lastname""   : ""Example"",
                                        ""imageUrl""   : ""https://avatars.example/user4.jpg"",
                                        ""bigImageUrl""   : ""https://avatars.example/user4.jpg"",
                                        ""gender""   : ""1"",
                                        ""birthday""   : ""1.4.1986""}]";
		
		/// <summary>
		/// Matches the bo key inside the u block of DEFAULT_AI, which starts as an empty array.
		/// </summary>
		public const string TAG_BOUGHT_OFFERS = "bo";
		/// <summary>
		/// Offer ids are kept as strings here, unlike the numeric i values inside offers, and only
		/// 1008 appears in DEFAULT_AI's offers. The field is static but neither const nor readonly,
		/// so other code can replace or change it.
		/// </summary>
		public static string[] ONETIME_OFFERS_LIST = new string[]{"1008", "1010", "1015", "1016"};
	}
}
