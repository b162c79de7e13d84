/*
 * Turns each protocol operation into a call on one ICommunicationService that is attached through
 * Connect. Each typed request method passes four things to SendRequest and returns the handle it
 * gets back: the caller's callback and state, a per-method flag looked up in NeedSessionKey, and
 * the method's own arguments. TestRequest is the one exception, passing a literal false as its
 * flag. A second path, ExecuteDebugRequest, sends raw parameter text for any ProtocolMethod and
 * picks the typed response through a switch. GetRequestParametersTemplate supplies sample JSON for
 * that text from Templates. Both tables and the switch cover the same methods, so a new method
 * must be added to all three.
 */
using System.Collections.Generic;

using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Common.Logic.Controllers.Communication
{
    /// <summary>
    /// Abstract although it declares no abstract members, so it can only be instantiated through a
    /// derived class. Derived classes may override Initialize and can reach the service through the
    /// protected field.
    /// </summary>
    public abstract class BaseCommunicationController : ICommunicationController
    {
        /// <summary>
        /// Stays null until Connect is called. Every request method dereferences it, so any request
        /// made before Connect throws NullReferenceException instead of sending anything. Because
        /// the field is protected, derived classes issue calls through the same service instance.
        /// </summary>
        protected ICommunicationService _communicationService;

        /// <summary>
        /// This flag is passed as the third argument of SendRequest by each typed method and by
        /// ExecuteDebugRequest. Seven entries are false: the three session getters, RegisterUser,
        /// the two password-reset calls and GetSocialEntryPoint. The other thirty-five are true. A
        /// method missing here makes the indexer throw KeyNotFoundException at call time, before
        /// any request is sent.
        /// </summary>
        private static readonly Dictionary<ProtocolMethod, bool> NeedSessionKey = new Dictionary<ProtocolMethod, bool>()
        {
            {ProtocolMethod.GetSessionForDevice, false},
            {ProtocolMethod.GetSessionForUser, false},
            {ProtocolMethod.GetSocialSession, false},

            {ProtocolMethod.DropSession, true},

            {ProtocolMethod.RegisterUser, false},
            {ProtocolMethod.InitiatePasswordResetByPhone, false},
            {ProtocolMethod.LoginWithPasswordResetCode, false},
            
            {ProtocolMethod.GetUserInfo, true},
            {ProtocolMethod.SetUserInfo, true},
            {ProtocolMethod.SetUserPasswordByToken, true},

            {ProtocolMethod.GetAddressBook, true},
            {ProtocolMethod.UpsertUserAddress, true},
            {ProtocolMethod.ValidateUserAddress, true},

            {ProtocolMethod.GetSocialEntryPoint, false},

            {ProtocolMethod.GetRegions, true},
            {ProtocolMethod.GetStores, true},
            {ProtocolMethod.GetCategoriesTree, true},
            {ProtocolMethod.GetCategoryProducts, true},
            {ProtocolMethod.GetProductDetails, true},
            {ProtocolMethod.SearchProducts, true},
            
            {ProtocolMethod.GetProductReviews, true},
            {ProtocolMethod.PlaceProductReview, true},
            
            {ProtocolMethod.GetSales, true},
            {ProtocolMethod.GetSaleProducts, true},
            {ProtocolMethod.GetActionProducts, true},

            {ProtocolMethod.GetAuctionBets, true},
            {ProtocolMethod.RaiseAuctionBet, true},
            
            {ProtocolMethod.GetPushedProducts, true},

            {ProtocolMethod.GetRecommendations, true},

            {ProtocolMethod.PlaceOrder, true},
            {ProtocolMethod.PlaceExpressOrder, true},
            {ProtocolMethod.GetOrdersHistory, true},
            {ProtocolMethod.CancelOrder, true},
            {ProtocolMethod.GetOrderDetails, true},

            {ProtocolMethod.GetNotificationsSettings, true},
            {ProtocolMethod.SetNotificationsSettings, true},

            {ProtocolMethod.LcCreateTopic, true},
            {ProtocolMethod.LcCreateMessage, true},
            {ProtocolMethod.LcGetTopics, true},
            {ProtocolMethod.LcGetMessages, true},

            {ProtocolMethod.GetSocialTokenUrl, true},
            {ProtocolMethod.SocialShare, true}
        };

        /// <summary>
        /// Holds sample JSON bodies, keyed by method, that GetRequestParametersTemplate hands out
        /// as starting text for ExecuteDebugRequest. Many follow the typed method's parameters in
        /// order. For example, GetCategoryProducts lists RegionId, CategoryId, Limit, Offset, Order
        /// and Filters just as its signature does. The methods that take no arguments map to an
        /// empty object. Nothing here is parsed or checked by this class.
        /// </summary>
        private static readonly Dictionary<ProtocolMethod, string> Templates = new Dictionary<ProtocolMethod, string>()
        {
            {ProtocolMethod.GetSessionForDevice, "{\"DeviceId\":\"0abcdef0123456789abcdef0123456789abcdef0\"}"},
            {ProtocolMethod.GetSessionForUser, "{\"Email\":\"test@example.com\",\"Password\":\"qwerty123\"}"},
            {ProtocolMethod.GetSocialSession, "{\"Token\":\"0123456789abcdef0123456789abcdef\"}"},

            {ProtocolMethod.DropSession, "{}"},

            {ProtocolMethod.RegisterUser, "{\"Email\":\"test@example.com\",\"Password\":\"qwerty123\"}"},
            {ProtocolMethod.InitiatePasswordResetByPhone, "{\"Email\":\"test@example.com\"}"},
            {ProtocolMethod.LoginWithPasswordResetCode, "{\"Email\":\"test@example.com\",\"Code\":1234}"},

            {ProtocolMethod.GetUserInfo, "{}"},
            {ProtocolMethod.SetUserInfo, "{\"Email\":\"test@example.com\",\"FirstName\":\"Jane\",\"MiddleName\":\"F\",\"LastName\":\"Roe\",\"DisplayName\":\"jfroe\",\"PhoneNumber\":\"+7 (912) 345-6789\"}"},
            {ProtocolMethod.SetUserPasswordByToken, "{\"Token\":\"1234567890abcdef\",\"NewPassword\":\"secureqwertypassword\"}"},

            {ProtocolMethod.GetAddressBook, "{}"},
            {ProtocolMethod.UpsertUserAddress, "{\"Address\":{\"Id\":1,\"Customer\":\"Jane Doe\",\"PhoneNumber\":\"+7 (912) 345-6789\",\"Email\":\"test@example.com\",\"City\":\"Москва\",\"Street\":\"Зорге, ул.\",\"HouseNumber\":\"12а\",\"FlatNumber\":\"11\"}}"},
            {ProtocolMethod.ValidateUserAddress, "{\"Address\":{\"Id\":null,\"Customer\":\"Jane Doe\",\"PhoneNumber\":\"+7 (912) 345-6789\",\"Email\":\"test@example.com\",\"City\":\"Москва\",\"Street\":\"Зорге, ул.\",\"HouseNumber\":\"12а\",\"FlatNumber\":\"11\"}}"},

            {ProtocolMethod.GetSocialEntryPoint, "{\"Network\":\"vkontakte\"}"},

            {ProtocolMethod.GetRegions, "{}"},
            {ProtocolMethod.GetStores, "{\"RegionId\":1}"},
            {ProtocolMethod.GetCategoriesTree, "{\"RegionId\":1,\"ParentId\":50,\"Levels\":2}"},
            {ProtocolMethod.GetCategoryProducts, "{\"RegionId\":1,\"CategoryId\":100,\"Limit\":null,\"Offset\":null,\"Order\":null,\"Filters\":null}"},
            {ProtocolMethod.GetProductDetails, "{\"RegionId\":1,\"ProductId\":1035}"},
            {ProtocolMethod.SearchProducts, "{\"RegionId\":123,\"Term\":\"плазменный пылесос nokia\",\"Order\":null,\"Limit\":30,\"Offset\":null}"},

            {ProtocolMethod.GetProductReviews, "{\"ProductId\":123,\"Limit\":30,\"Offset\":null}"},
            {ProtocolMethod.PlaceProductReview, "{\"ProductId\":123,\"DisplayName\":\"Владелец\",\"Email\":\"test@example.com\",\"Text\":\"Ну очень плохой товар!\",\"Rating\":1}"},

            {ProtocolMethod.GetSales, "{\"RegionId\":1,\"SaleTypes\":{\"Auction\":false,\"ProductsOfTheDay\":null,\"ProductsOfTheDayMobile\":1,\"NewProducts\":3,\"ProductsOnSale\":null,\"Actions\":1,\"ProductsSuperSale\":30,\"ProductsPopular\":30}}"},
            {ProtocolMethod.GetSaleProducts, "{\"RegionId\":1,\"SaleType\":\"ProductsOnSale\",\"Order\":{\"Type\":\"Price\",\"Direction\":\"ASC\"},\"Limit\":30,\"Offset\":null}"},
            {ProtocolMethod.GetActionProducts, "{\"RegionId\":1,\"ActionId\":1,\"Order\":{\"Type\":\"Price\",\"Direction\":\"ASC\"},\"Limit\":30,\"Offset\":null}"},

            {ProtocolMethod.GetAuctionBets, "{\"AuctionId\":1}"},
            {ProtocolMethod.RaiseAuctionBet, "{\"AuctionId\":1,\"BetValue\":1000.00}"},

            {ProtocolMethod.GetPushedProducts, "{\"RegionId\": 1,\"ProductType\": \"ProductsOfTheDay\"}"},

            {ProtocolMethod.GetRecommendations, "{\"RegionId\": 1,\"ItemsIds\": [1,2,3],\"Type\": \"similar\",\"Limit\": 30}"},

            {ProtocolMethod.PlaceOrder, "{\"RegionId\":1,\"Items\":[{\"ProductId\":123,\"Qty\":1,\"Services\":[{\"ServiceId\":16679},{\"ServiceId\":16629}]},{\"ProductId\":444,\"Qty\":123123123123123123123123,\"Services\":null}],\"CouponCode\":\"a2045df6855e838\",\"LoyaltyCard\":null,\"Shipping\":{\"Method\":\"StorePickup\",\"Options\":null},\"ShippingAddress\":{\"Id\":null,\"Customer\":\"Jane Doe\",\"PhoneNumber\":\"+7 (912) 345-6789\",\"Email\":\"test@example.com\",\"City\":\"Москва\",\"Street\":\"Зорге, ул.\",\"HouseNumber\":\"12а\",\"FlatNumber\":\"11\"},\"Billing\":{\"Method\":\"GiftCard\",\"Options\":{\"CardNumber\":\"12892347592837498234\"}}}"},
            {ProtocolMethod.PlaceExpressOrder, "{\"RegionId\":1,\"Item\":{\"ProductId\":1,\"Qty\":1},\"Customer\":{\"Name\":\"Jane Doe\",\"Email\":\"test@example.com\",\"PhoneNumber\":\"+7 (912) 345-6789\"}}"},
            {ProtocolMethod.GetOrdersHistory, "{\"Limit\":60,\"Offset\":null}"},
            {ProtocolMethod.CancelOrder, "{\"OrderId\":777}"},
            {ProtocolMethod.GetOrderDetails, "{\"OrderId\":777}"},

            {ProtocolMethod.GetNotificationsSettings, "{}"},
            {ProtocolMethod.SetNotificationsSettings, "{\"Enabled\":false,\"RegionId\":1,\"PushMessages\":{\"Enabled\":true,\"Service\":\"APNS\",\"Token\":\"fedcba9876543210fedcba9876543210fedcba9876543210fedcba9876543210\"},\"TimeOffset\":4}"},

            {ProtocolMethod.LcCreateTopic, "{\"ProductId\": 123,\"Message\": \"Подскажите, где найти принципиальную схему этого телевизора\"}"},
            {ProtocolMethod.LcCreateMessage, "{\"TopicId\": 123,\"Message\": \"А у вас есть для него запчасти?\"}"},
            {ProtocolMethod.LcGetTopics, "{\"Limit\": null,\"Offset\": null}"},
            {ProtocolMethod.LcGetMessages, "{\"TopicId\": 123,\"Limit\": null,\"Offset\": null}"},
            
            {ProtocolMethod.GetSocialTokenUrl, "{\"Network\": \"vkontakte\"}"},
            {ProtocolMethod.SocialShare, "{\"Network\": \"facebook\",\"Text\": \"Тест шаринга\",\"Url\": \"http://shop.example/\",\"Title\": \"Интернет-магазин Example\", \"Picture\": null,\"Token\": null}"}
        };

        /// <summary>
        /// Does no setup; the service is supplied later by Connect, not here.
        /// </summary>
        protected BaseCommunicationController()
        {
        }

        /// <summary>
        /// Can be called again; later requests then go through the new service, while handles
        /// already returned still belong to the earlier one. There is no null check, so passing
        /// null puts the controller back into its pre-Connect state.
        /// </summary>
        public void Connect(ICommunicationService communicationService)
        {
            _communicationService = communicationService;
        }

        /// <summary>
        /// Empty virtual hook for derived classes. Nothing in this class calls it, so the caller
        /// decides whether it runs before or after Connect.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Plain dictionary lookup. A method without a Templates entry throws KeyNotFoundException
        /// rather than returning null or an empty string.
        /// </summary>
        public string GetRequestParametersTemplate(ProtocolMethod method)
        {
            return Templates[method];
        }


        /// <summary>
        /// Sends caller-supplied parameter text for any listed method. Unlike the typed methods, it
        /// passes the ProtocolMethod itself to SendRequest, along with the raw string. Example:
        /// GetStores with the text {"RegionId":1} matches the GetStores case, looks up the flag
        /// true, and calls SendRequest&lt;StoreList&gt;(wrapper, null, true, GetStores, that text).
        /// When the service invokes the wrapper, onResponse receives the StoreList as object.
        /// </summary>
        public IRequestAsyncHandle ExecuteDebugRequest(ProtocolMethod method, string parameters, System.Action<object> onResponse)
        {
            // The cases differ only in SendRequest's type argument, which fixes the response type
            // the service is asked for. Several methods share a type, and methods with nothing
            // specific to return use object.
            switch (method)
            {
                case ProtocolMethod.GetSessionForDevice:
                    // The lambda adapts the typed RequestCallback to the untyped Action: the
                    // response is handed on as object and the callback's second argument is
                    // dropped. State is null because this method takes none from its caller.
                    // NeedSessionKey is indexed only inside a matched case, so an unlisted method
                    // reaches the default throw without a dictionary lookup.
                    return _communicationService.SendRequest<Session>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetSessionForUser:
                    return _communicationService.SendRequest<Session>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetSocialSession:
                    return _communicationService.SendRequest<Session>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                // DropSession expects no typed payload, so object is requested, as for the other
                // command-style methods below.
                case ProtocolMethod.DropSession:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.RegisterUser:
                    // Registration is asked for a Session, the same response type as the three
                    // session getters above.
                    return _communicationService.SendRequest<Session>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.InitiatePasswordResetByPhone:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.LoginWithPasswordResetCode:
                    // This is the only case using SessionWithToken, matching the typed
                    // LoginWithPasswordResetCode method's callback type.
                    return _communicationService.SendRequest<SessionWithToken>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetUserInfo:
                    return _communicationService.SendRequest<UserInfo>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.SetUserInfo:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.SetUserPasswordByToken:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetAddressBook:
                    return _communicationService.SendRequest<AddressBook>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.UpsertUserAddress:
                    return _communicationService.SendRequest<AddressIdentifier>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.ValidateUserAddress:
                    // Takes the same address shape as UpsertUserAddress in Templates, but the
                    // response is ValidateUserAddressResult rather than AddressIdentifier.
                    return _communicationService.SendRequest<ValidateUserAddressResult>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetSocialEntryPoint:
                    return _communicationService.SendRequest<SocialEntryPoint>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetRegions:
                    return _communicationService.SendRequest<RegionList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetStores:
                    return _communicationService.SendRequest<StoreList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetCategoriesTree:
                    return _communicationService.SendRequest<Categories>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetCategoryProducts:
                    return _communicationService.SendRequest<CategoryProducts>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetProductDetails:
                    return _communicationService.SendRequest<ProductDetails>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.SearchProducts:
                    return _communicationService.SendRequest<FoundProducts>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetProductReviews:
                    return _communicationService.SendRequest<ProductReviewList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.PlaceProductReview:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetSales:
                    return _communicationService.SendRequest<Sales>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetSaleProducts:
                    // GetSaleProducts and GetActionProducts share ProductList as their response
                    // type.
                    return _communicationService.SendRequest<ProductList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetActionProducts:
                    return _communicationService.SendRequest<ProductList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetAuctionBets:
                    return _communicationService.SendRequest<AuctionBetList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.RaiseAuctionBet:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetPushedProducts:
                    // ProductsList is a different type from the ProductList used just above. The
                    // same applies to GetRecommendations, so copying a case between these groups
                    // changes the requested response type.
                    return _communicationService.SendRequest<ProductsList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetRecommendations:
                    return _communicationService.SendRequest<ProductsList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.PlaceOrder:
                    return _communicationService.SendRequest<OrderResultInfo>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.PlaceExpressOrder:
                    return _communicationService.SendRequest<ExpressOrder>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetOrdersHistory:
                    return _communicationService.SendRequest<OrderList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.CancelOrder:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.GetOrderDetails:
                    return _communicationService.SendRequest<OrderDetails>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetNotificationsSettings:
                    return _communicationService.SendRequest<NotificationSettings>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.SetNotificationsSettings:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.LcCreateTopic:
                    return _communicationService.SendRequest<CreatedTopic>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.LcCreateMessage:
                    return _communicationService.SendRequest<CreatedMessage>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.LcGetTopics:
                    return _communicationService.SendRequest<TopicList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.LcGetMessages:
                    return _communicationService.SendRequest<MessageList>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                case ProtocolMethod.GetSocialTokenUrl:
                    return _communicationService.SendRequest<SocialTokenUrl>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);
                case ProtocolMethod.SocialShare:
                    return _communicationService.SendRequest<object>((r, s) => onResponse(r), null, NeedSessionKey[method], method, parameters);

                default:
                    // Reached for any ProtocolMethod with no case here, so such a method fails
                    // with NotSupportedException before touching the service or NeedSessionKey.
                    throw new System.NotSupportedException();
            }
        }

        #region Test

        /// <summary>
        /// Uses no NeedSessionKey entry: the flag is a literal false, and the single string is
        /// forwarded as the only argument.
        /// </summary>
        [ProtocolMethodAttribute]
        public IRequestAsyncHandle TestRequest(string parameter, RequestCallback<object> callback, object state = null)
        {
            return _communicationService.SendRequest<object>(callback, state, false, parameter);
        }

        #endregion
        
        #region Service

        /// <summary>
        /// The NeedSessionKey flag is false here, as for GetSessionForUser and GetSocialSession.
        /// The device id is the only argument forwarded.
        /// </summary>
        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetSessionForDevice(string deviceId, RequestCallback<Session> callback, object state = null)
        {
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetSessionForDevice], deviceId);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetSessionForUser(string email, string password, RequestCallback<Session> callback, object state = null)
        {
            // Email and password are forwarded in this order, the same order as the property names
            // in its Templates sample.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetSessionForUser], email, password);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetSocialSession(string token, RequestCallback<Session> callback, object state = null)
        {
            // Takes only a token and returns the same Session type as the other two session
            // getters.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetSocialSession], token);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle DropSession(RequestCallback<object> callback, object state = null)
        {
            // Forwards no arguments beyond callback and state. Its flag is true, unlike the
            // session getters.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.DropSession]);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle RegisterUser(string email, string password, RequestCallback<Session> callback, object state = null)
        {
            // Forwards the same arguments, in the same order, as GetSessionForUser and expects the
            // same Session response; only the ProtocolMethod key differs.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.RegisterUser], email, password);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle InitiatePasswordResetByPhone(string email, RequestCallback<object> callback, object state = null)
        {
            // Sends only the email, with the flag false, and expects no typed payload.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.InitiatePasswordResetByPhone], email);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle LoginWithPasswordResetCode(string email, int code, RequestCallback<SessionWithToken> callback, object state = null)
        {
            // The code is an int, so it is forwarded as a number, matching the unquoted Code in
            // its Templates sample.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.LoginWithPasswordResetCode], email, code);
        }

        #endregion

        #region Profile

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetUserInfo(RequestCallback<UserInfo> callback, object state = null)
        {
            // Sends no arguments; the flag is true and the response comes back as UserInfo.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetUserInfo]);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle SetUserInfo(string email, string firstName, string middleName, string lastName, string displayName, string phoneNumber, RequestCallback<object> callback, object state = null)
        {
            // All six values are strings forwarded positionally in this order. The compiler
            // therefore cannot catch an edit or a caller that swaps two of them.
            return _communicationService.SendRequest(
                callback,
                state,
                NeedSessionKey[ProtocolMethod.SetUserInfo],
                email, firstName, middleName, lastName, displayName, phoneNumber
            );
        }

        /// <summary>
        /// Unpacks UserInfo into the six-string overload in the same order. A null userInfo throws
        /// NullReferenceException before any request. Only the six-string overload carries
        /// ProtocolMethodAttribute.
        /// </summary>
        public IRequestAsyncHandle SetUserInfo(UserInfo userInfo, RequestCallback<object> callback, object state = null)
        {
            return SetUserInfo(
                userInfo.Email, userInfo.FirstName, userInfo.MiddleName, userInfo.LastName, userInfo.DisplayName, userInfo.PhoneNumber,
                callback, state);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle SetUserPasswordByToken(string token, string newPassword, RequestCallback<object> callback, object state = null)
        {
            // Token comes before newPassword, as in the Templates sample. The flag is true, unlike
            // the other password-reset calls in the Service region.
            return _communicationService.SendRequest(
                callback,
                state,
                NeedSessionKey[ProtocolMethod.SetUserPasswordByToken],
                token, newPassword
            );
        }

        #endregion

        #region Address book

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetAddressBook(RequestCallback<AddressBook> callback, object state = null)
        {
            // Sends no arguments and expects an AddressBook.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetAddressBook]);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle UpsertUserAddress(LooseAddress address, RequestCallback<AddressIdentifier> callback, object state = null)
        {
            // The whole LooseAddress is forwarded as one argument rather than field by field, and
            // the reply is an AddressIdentifier.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.UpsertUserAddress], address);
        }

        #endregion

        #region Validation

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle ValidateUserAddress(LooseAddress address, RequestCallback<ValidateUserAddressResult> callback, object state = null)
        {
            // Forwards the same single LooseAddress argument as UpsertUserAddress; only the
            // response type and the ProtocolMethod key differ.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.ValidateUserAddress], address);
        }

        #endregion

        #region Social

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetSocialEntryPoint(string network, RequestCallback<SocialEntryPoint> callback, object state = null)
        {
            // The network is a plain string here, whereas GetSocialTokenUrl takes a SocialNetwork
            // value. The flag is false.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetSocialEntryPoint], network);
        }

        #endregion

        #region Presentation

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetRegions(RequestCallback<RegionList> callback, object state = null)
        {
            // Sends no arguments and expects a RegionList.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetRegions]);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetStores(int regionId, RequestCallback<StoreList> callback, object state = null)
        {
            // Forwards only the region id and expects a StoreList.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetStores], regionId);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetCategoriesTree(int regionId, int? parentId, int? levels, RequestCallback<Categories> callback, object state = null)
        {
            // parentId and levels are nullable; a null is forwarded as is, with no default
            // substituted here.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetCategoriesTree],
                regionId, parentId, levels);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetCategoryProducts(int regionId, int categoryId, int? limit, int? offset, ProductsOrdering order, ProductsFilter[] filters, RequestCallback<CategoryProducts> callback, object state = null)
        {
            // Nullable paging and reference-typed order and filters are forwarded unchanged. For
            // example, (1, 100, null, null, null, null) sends region 1, category 100 and four
            // nulls. Here order comes after limit and offset, whereas SearchProducts puts it
            // before them.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetCategoryProducts],
                regionId, categoryId, limit, offset, order, filters);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetProductDetails(int regionId, int productId, RequestCallback<ProductDetails> callback, object state = null)
        {
            // Forwards the region id before the product id, as in its Templates sample.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetProductDetails],
                regionId, productId);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle SearchProducts(int regionId, string term, ProductsOrdering order, int? limit, int? offset, RequestCallback<FoundProducts> callback, object state = null)
        {
            // The argument order here is region, term, order, limit, offset, which differs from
            // GetCategoryProducts. Keep the two straight when editing either one.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.SearchProducts],
                regionId, term, order, limit, offset);
        }

        #endregion

        #region Reviews

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetProductReviews(int productId, int? limit, int? offset, RequestCallback<ProductReviewList> callback, object state = null)
        {
            // There is no region argument, unlike the catalogue methods above. Limit and offset
            // may be null.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetProductReviews],
                productId, limit, offset);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle PlaceProductReview(int productId, string displayName, string email, string text, int rating, RequestCallback<object> callback, object state = null)
        {
            // Rating is an int forwarded without any range check in this class, and the text is
            // not trimmed or validated here.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.PlaceProductReview],
                productId, displayName, email, text, rating);
        }

        #endregion

        #region Sales

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetSales(int regionId, SaleTypes saleTypes, RequestCallback<Sales> callback, object state = null)
        {
            // The SaleTypes object is forwarded whole as the second argument.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetSales],
                regionId, saleTypes);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetSaleProducts(int regionId, SaleType saleType, ProductsOrdering order, int? limit, int? offset, RequestCallback<ProductList> callback, object state = null)
        {
            // saleType is converted with ToString() before sending, so the service receives text
            // rather than the SaleType value itself. GetPushedProducts passes its productType
            // unconverted.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetSaleProducts],
                regionId, saleType.ToString(), order, limit, offset);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetActionProducts(int regionId, int actionId, ProductsOrdering order, int? limit, int? offset, RequestCallback<ProductList> callback, object state = null)
        {
            // Same argument layout as GetSaleProducts, but it passes an int action id where that
            // method passes the sale type text.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetActionProducts],
                regionId, actionId, order, limit, offset);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetAuctionBets(int auctionId, RequestCallback<AuctionBetList> callback, object state = null)
        {
            // Forwards only the auction id and expects an AuctionBetList.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetAuctionBets],
                auctionId);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle RaiseAuctionBet(int auctionId, decimal betValue, RequestCallback<object> callback, object state = null)
        {
            // betValue is a decimal and is forwarded unchanged, with no rounding or bounds applied
            // here.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.RaiseAuctionBet],
                auctionId, betValue);
        }

        #endregion

        #region Pushing

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetPushedProducts(int regionId, ProductType productType, RequestCallback<ProductsList> callback, object state = null)
        {
            // productType goes through as is, with no ToString() call as in GetSaleProducts.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetPushedProducts],
                regionId, productType);
        }

        #endregion
        
        #region Recommendations

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetRecommendations(int regionId, IEnumerable<int> itemsIds, RecommendationType type, int limit, RequestCallback<ProductsList> callback, object state = null)
        {
            // The itemsIds reference is forwarded as given and is not copied or materialized here.
            // Unlike most paged calls, limit is a non-nullable int.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetRecommendations],
                regionId, itemsIds, type, limit);
        }

        #endregion

        #region Orders

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle PlaceOrder(
            int regionId,
            IEnumerable<OrderItem> items,
            string couponCode,
            string loyaltyCard,
            ShippingInfo shipping,
            LooseAddress shippingAddress,
            BillingInfo billing,
            RequestCallback<OrderResultInfo> callback, object state = null)
        {
            // Seven order arguments are forwarded positionally in the same order as the
            // parameters. couponCode and loyaltyCard are both strings, so swapping them would
            // still compile.
            return _communicationService.SendRequest(
                callback, state, NeedSessionKey[ProtocolMethod.PlaceOrder],
                regionId, items, couponCode, loyaltyCard, shipping, shippingAddress, billing);
        }

        /// <summary>
        /// Unpacks PlaceOrderParameters into the seven-argument overload in the same order. A null
        /// parameters object throws NullReferenceException before any request, and this overload
        /// has no ProtocolMethodAttribute.
        /// </summary>
        public IRequestAsyncHandle PlaceOrder(PlaceOrderParameters parameters, RequestCallback<OrderResultInfo> callback, object state = null)
        {
            return PlaceOrder(parameters.RegionId, parameters.Items, parameters.CouponCode, parameters.LoyaltyCard, parameters.Shipping, parameters.ShippingAddress, parameters.Billing, callback, state);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle PlaceExpressOrder(int regionId, ExpressOrderItem item, CustomerInfo customer, RequestCallback<ExpressOrder> callback, object state = null)
        {
            // Forwards the region id, the single item and the customer info, and expects an
            // ExpressOrder.
            return _communicationService.SendRequest(
                callback, state, NeedSessionKey[ProtocolMethod.PlaceExpressOrder],
                regionId, item, customer);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetOrdersHistory(int? limit, int? offset, RequestCallback<OrderList> callback, object state = null)
        {
            // Both paging values are nullable and are forwarded as given; the flag is true.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetOrdersHistory],
                limit, offset);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle CancelOrder(int orderId, RequestCallback<object> callback, object state = null)
        {
            // Takes the same single order id as GetOrderDetails but expects no typed payload.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.CancelOrder],
                orderId);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetOrderDetails(int orderId, RequestCallback<OrderDetails> callback, object state = null)
        {
            // Same argument as CancelOrder; the reply is an OrderDetails.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetOrderDetails],
                orderId);
        }

        #endregion

        #region Notifications

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetNotificationsSettings(RequestCallback<NotificationSettings> callback, object state = null)
        {
            // Sends no arguments and expects a NotificationSettings.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetNotificationsSettings]);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle SetNotificationsSettings(NotificationSettings notificationSettings, RequestCallback<object> callback, object state = null)
        {
            // The NotificationSettings object that GetNotificationsSettings returns is also the
            // type sent back here, forwarded as one argument.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.SetNotificationsSettings],
                notificationSettings);
        }

        #endregion

        #region Live chat

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle LcCreateTopic(int productId, string message, RequestCallback<CreatedTopic> callback, object state = null)
        {
            // Forwards the product id, then the message text, and expects a CreatedTopic.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.LcCreateTopic],
                productId, message);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle LcCreateMessage(int topicId, string message, RequestCallback<CreatedMessage> callback, object state = null)
        {
            // Same layout as LcCreateTopic, but keyed by topic id and answered with a
            // CreatedMessage.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.LcCreateMessage],
                topicId, message);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle LcGetTopics(int? limit, int? offset, RequestCallback<TopicList> callback, object state = null)
        {
            // Both paging values are nullable; its Templates sample sends both as null.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.LcGetTopics],
                limit, offset);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle LcGetMessages(int topicId, int? limit, int? offset, RequestCallback<MessageList> callback, object state = null)
        {
            // Forwards the topic id ahead of the nullable paging values and expects a MessageList.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.LcGetMessages],
                topicId, limit, offset);
        }

        #endregion

        #region Social
        
        [ProtocolMethodAttribute]
        public IRequestAsyncHandle GetSocialTokenUrl(SocialNetwork network, RequestCallback<SocialTokenUrl> callback, object state = null)
        {
            // The network is a SocialNetwork value here, not the plain string used by
            // GetSocialEntryPoint and SocialShare.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.GetSocialTokenUrl],
                network);
        }

        [ProtocolMethodAttribute]
        public IRequestAsyncHandle SocialShare(string network, string text, string url, string title, string picture, string token, RequestCallback<object> callback, object state = null)
        {
            // Six strings are forwarded positionally in this order. Its Templates sample sets
            // picture and token to null, so nulls in those slots are an expected shape.
            return _communicationService.SendRequest(callback, state, NeedSessionKey[ProtocolMethod.SocialShare],
                network, text, url, title, picture, token);
        }

        #endregion
    }
}
