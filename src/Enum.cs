/*
 * Declares the game's shared enumerations in the global namespace: categories for tutorials,
 * transactions, lights, windows, shops, sounds, losses, text effects, stores, users, social
 * networks, tasks, purchases, wheel rewards, levels, request windows, languages and localized text
 * keys. There are no fields, methods or state, only named constants. Every enum except LangType
 * numbers its members implicitly from zero in declaration order. So the first member is each
 * enum's default value, and inserting a member renumbers all the members after it.
 */
using System;
using UnityEngine;

/// <summary>
/// Only member, so Level1 is also the default (0).
/// </summary>
public enum LevelTurorials
{
	Level1
}

/// <summary>
/// Nine reasons, numbered 0 (Simple) to 8 (UnlimitedMap) by position.
/// </summary>
public enum TransactionReason
{
	Simple,
	Item,
	Moves,
	Lives,
	Season,
	Action,
	UnlimitedStore,
	UnlimitedRetry,
	UnlimitedMap
}

/// <summary>
/// None is 0, so an unset field of this type reads as None; Package1 to Package3 are 1 to 3, and
/// Hoop, Dolphin and Tornado are 4 to 6.
/// </summary>
public enum TransactionItem
{
	None,
	Package1,
	Package2,
	Package3,
	Hoop,
	Dolphin,
	Tornado
}

/// <summary>
/// This LightType is declared in the global namespace, so it wins name lookup over
/// UnityEngine.LightType brought in by a file-level using directive; such files must write
/// UnityEngine.LightType to reach Unity's type.
/// </summary>
public enum LightType
{
	Horizontal,
	Vertical,
	Cross,
	SixHorizontal,
	SixVertical,
	Eight
}

/// <summary>
/// Twenty-six window kinds, Bank = 0 through CrossPromo = 25.
/// </summary>
public enum WindowType
{
	Bank,
	BuyLives,
	BonusGame,
	LooseLevel,
	LevelExit,
	EndMoves,
	Quest,
	Action,
	Auth,
	Reward,
	HelperInfo,
	Rate,
	Info,
	AuthSuccess,
	Ad,
	Request,
	Settings,
	GameExit,
	WinLevel,
	WheelWindow,
	Help,
	ShopInfo,
	LevelUp,
	BuyBonusIngame,
	NoMoreLives,
	CrossPromo
}

/// <summary>
/// Coins1 to Coins3 are 0 to 2, the same numbers as PurchaseType's CoinsPackage1 to CoinsPackage3,
/// so an integer cast between the two enums pairs them by position.
/// </summary>
public enum ShopTypes
{
	Coins1,
	Coins2,
	Coins3
}

/// <summary>
/// Thirty-six cues, Click = 0 through Crate = 35; a cue's number comes only from its position.
/// </summary>
public enum SoundType
{
	Click,
	WindowOpen,
	WindowClose,
	Tornado,
	Pithchfork,
	Plow,
	Bug,
	Targret,
	TargetsAll,
	Swap,
	SwapBack,
	Stone,
	Star,
	Score,
	SandCreated,
	Sand,
	Metal,
	Line,
	Line1,
	Line2,
	Line3,
	Line4,
	LightingCollected,
	LifeRestored,
	LevelWin,
	LevelStart,
	LevelLoose,
	FirstPlace,
	Drop,
	Bank,
	ExplosionBomb,
	Explosion,
	ButterflyCollected,
	Buttterfly,
	MouseOver,
	Crate
}

/// <summary>
/// Time is 0 here but 2 in RequestWindowReason, so casting a LooseReason to that enum turns Time
/// into Lives.
/// </summary>
public enum LooseReason
{
	Time,
	Steps
}

/// <summary>
/// None is 0, so default(TextMeshEffect) means no effect.
/// </summary>
public enum TextMeshEffect
{
	None,
	Shadow,
	Outline
}

public enum StoreTypes
{
	Google,
	Ios,
	Yandex
}

public enum UserChangeType
{
	FirstConnect,
	SameRefresh,
	SameLogout,
	Another

}

/// <summary>
/// None is 0 and the default; Facebook, VK and OK are 1 to 3.
/// </summary>
public enum SocialNetworkType
{
	None,
	Facebook,
	VK,
	OK
}

public enum SocialNetworkRequset
{
	Login,
	WallPost,
	InviteToApp
}

/// <summary>
/// none comes last (7), so default(TaskColor) is red, not none.
/// </summary>
public enum TaskColor
{
	red,
	green,
	blue,
	yellow,
	purple,
	orange,
	white,
	none
}

/// <summary>
/// none is 0 here and the color names start at 2, two above TaskColor; casting TaskType.red (2) to
/// TaskColor yields blue, so only the shared lower-case names match between the two enums, not the
/// numbers.
/// </summary>
public enum TaskType
{
	none,
	anyColor,
	red,
	green,
	blue,
	yellow,
	purple,
	orange,
	white,
	package,
	jar,
	boot,
	bottle,
	wheel,
	anchor,
	star,
	turtle
}

public enum PurchaseType
{
	CoinsPackage1,
	CoinsPackage2,
	CoinsPackage3,
}

/// <summary>
/// Eight rewards, numbered 0 (Heart1) to 7 (Coins); Heart1 is the default.
/// </summary>
public enum WheelRewards
{
	Heart1,
	Bomb,
	Nothing,
	Shovel1,
	Heart2,
	Mixer,
	Shovel2,
	Coins
}

/// <summary>
/// Normal is 0 and thus the default level type.
/// </summary>
public enum LevelType
{
	Normal,
	Jar,
	Time,
	Bonus
}

public enum RequestWindowReason
{
	Lives,
	Moves,
	Time
}

/// <summary>
/// Numbered explicitly from 1, so default(LangType) is 0, which names no language:
/// Enum.IsDefined(typeof(LangType), 0) is false and ToString gives "0". An integer cast maps 2 to
/// EN and 11 to JP.
/// </summary>
public enum LangType {
	RU = 1,
	EN = 2,
	CN = 3,
	FR = 4,
	DE = 5,
	PT = 6,
	IT = 7,
	ES = 8,
	TR = 9,
	KR = 10,
	JP = 11
}

/// <summary>
/// Text keys numbered implicitly from 0 (LevelStartWindowHeader) to 326 (SeasonDescription26); a
/// key added anywhere but the end shifts the number of every key after it.
/// </summary>
public enum LangElement
{
	LevelStartWindowHeader,
	Time,
	ShopButton,
	Task,
	Turns,
	Level,
	BuyFor,
	Free,
	BankWindowHeader,
	BuyLivesHeader,
	UnlimitedLabel,
	FiveTries,
	AskFriends,
	BuyLivesWindowText,
	PlayLabel,
	LoadingLabel,
	UnlimDays,
	UnlimLabel,
	BuyBonusWindowText,
	HoopDescription,
	DolphinDescription,
	TornadoDescription,
	WinLevelWindowHeader,
	WinLevelWindowNewMode,
	StubName1,
	StubName2,
	StubName3,
	TopPlayerStub,
	ModeText,
	LooseWindowHeader,
	LooseWindowMessage,
	ExitWindowHeader,
	ExitWindowMessage,
	ExitWindowQuestion,
	EndMovesWindowHeader,
	EndMovesWindowMessage1,
	EndMovesWindowMessage2,
	EndMovesWindowButton,
	EndMovesWindowTimer,
	EndMovesWindowMessage3,
	SeashellWindowHeader,
	SeashellWindowMessage,
	ButtonLabelPickup,
	ButtonLabelSuper,
	TreasureWindowHeader,
	ButtonLabelShare,
	EveryDayGiftWindowHeader,
	EveryDayGiftWindowHeader2,
	Coins,
	EveryDayGiftWindowMoves,
	HoopGift,
	ButtonLabelExcellent,
	Today,
	OpenSeasonWindowHeader,
	OpenSeasonWindowMessage1,
	ButtonLabelGet,
	OpenSeasonWindowMessage2,
	ButtonLabelBuy,
	OpenSeasonWindowMessage3,
	NewSeasonWindowHeader,
	SeasonDescription1,
	SeasonDescription2,
	SeasonDescription3,
	SeasonDescription4,
	SeasonDescription5,
	SeasonDescription6,
	SeasonDescription7,
	SeasonDescription8,
	SeasonDescription9,
	SaveFriendWindowHeader,
	ButtonLabelInvite,
	InviteWindowHeader,
	SocialMessageWindowHeader,
	ButtonLabelAccept,
	QuestWindowHeader1,
	QuestWindowHeader2,
	QuestTask1,
	QuestTask2,
	QuestTask3,
	HelpFromFriendWindowHeader,
	HelpFromFriendWindowMessage,
	ButtonLabelThanks,
	ActionWindowHeader,
	RewardWindowHeader,
	RewardWindowMessage,
	FriendNotifiacionMessage,
	FriendHelperDefaultName,
	FriendInviteNotification,
	StepFromFriendWindowHeader,
	StepFromFriendWindowMessage,
	InviteHelperFriendWindowHeader,
	InviteHelperFriendWindowMessage,
	FriendTiredWindowHeader,
	FriendTiredWindowMessage,
	LevelWinPostMessagePattern,
	ChestOpenPostMessage,
	AuthorizationLabel,
	AuthWindowMessge,
	AuthWindowMessageGet,
	AuthWindowMessageFor,
	ButtonLoginLabel,
	ChampionLevelWindow,
	ChampionPostMessage,
	ButtonLabelOK,
	RateWindowHeader,
	RateWindowMessage,
	ButtonLabelRate,
	NoInternetHeader,
	NoInternetMessage,
	InfoWindowHeader,
	SeasonDescription10,
	ActionWindowMessage,
	FriendA1,
	FriendA2,
	FriendA3,
	FriendA4,
	FriendB1,
	FriendB2,
	FriendB3,
	FriendB4,
	FriendC1,
	FriendC2,
	FriendC3,
	FriendC4,
	FriendD1,
	FriendD2,
	FriendD3,
	FriendD4,
	FriendE1,
	FriendE2,
	FriendE3,
	FriendE4,
	FriendF1,
	FriendF2,
	FriendF3,
	FriendF4,
	FriendG1,
	FriendG2,
	FriendG3,
	FriendG4,
	FriendH1,
	FriendH2,
	FriendH3,
	FriendH4,
	FriendI1,
	FriendI2,
	FriendI3,
	FriendI4,
	FriendJ1,
	FriendJ2,
	FriendJ3,
	FriendJ4,
	Tutorial1,
	Tutorial2,
	Tutorial3,
	Tutorial4,
	Tutorial5,
	Tutorial6,
	Tutorial7,
	Tutorial8,
	Tutorial9,
	Tutorial10,
	Tutorial11,
	Tutorial12,
	Tutorial13,
	Tutorial14,
	Tutorial15,
	Tutorial16,
	TutorialYourself,
	ButtonLabelCancel,
	TutorialMap1,
	TutorialMap2,
	TutorialMap3,
	TutorialMap4,
	TutorialMap5,
	TutorialMap6,
	TutorialMapStart,
	TutorialSelectFish,
	AuthSuccessMessage,
	PurchaseSuccessMessage,
	PurchaseFailedMessage,
	AddSecondsMessage,
	AddSecondsHeader,
	ButtonLabelAddTime,
	ButtonLabelClose,
	ShareProgress,
	ShareSuccess,
	ShareFailed,
	AuthFailedMessage,
	NeedSeashellsMessage,
	OkPostTitle,
	Tutorial17,
	DolphinBonusName,
	AdWindowHeader,
	AdWindowMessage,
	HelpWindowHeader,
	HelpWindowMessage1,
	HelpWindowMessage2,
	NotificationLives,
	Notification1,
	Notification2,
	Notification3,
	LoginFacebookButton,
	PlayOfflneButtonLabel,
	LikeButton,
	DislikeButton,
	LaterButton,
	RateWindowHeader2,
	RequestWindowHeader,
	RequestWindowButton,
	SelectAllCheckBox,
	OneTry,
	BuyLivesWindowTextFree,
	BuyLivesButtonFree,
	BankWindowButton,
	BankWindowOfferTimer,
	BankWindowOfferButton,
	BankWindowOfferHeader,
	BankWindowLabel1,
	BankWindowLabel2,
	Tutorial18,
	ComingSoonWindowHeader,
	ComingSoonWindowMessage,
	AuthNoConnectionHeader,
	AuthNoConnectionMessage,
	FreeMovesButton,
	FreeTimeButton,
	RequestWindowHeaderMoves,
	AppRequestText1,
	RequestWindowHeaderTime,
	FriendK1,
	FriendK2,
	FriendK3,
	FriendK4,
	FriendL1,
	FriendL2,
	FriendL3,
	FriendL4,
	FriendM1,
	FriendM2,
	FriendM3,
	FriendM4,
	FriendN1,
	FriendN2,
	FriendN3,
	FriendN4,
	FriendO1,
	FriendO2,
	FriendO3,
	FriendO4,
	FriendP1,
	FriendP2,
	FriendP3,
	FriendP4,
	FriendQ1,
	FriendQ2,
	FriendQ3,
	FriendQ4,
	FriendR1,
	FriendR2,
	FriendR3,
	FriendR4,
	FriendS1,
	FriendS2,
	FriendS3,
	FriendS4,
	FriendT1,
	FriendT2,
	FriendT3,
	FriendT4,
	FriendU1,
	FriendU2,
	FriendU3,
	FriendU4,
	SeasonDescription11,
	SeasonDescription12,
	SeasonDescription13,
	SeasonDescription14,
	SeasonDescription15,
	SeasonDescription16,
	SeasonDescription17,
	LockedSublevelByStarsHintMessage,
	LockedSublevelByPassHintMessage,
	Tutorial19,
	Tutorial20,
	SeasonDescription18,
	SeasonDescription19,
	SeasonDescription20,
	SeasonDescription21,
	SeasonDescription22,
	SeasonDescription23,
	SeasonDescription24,
	FriendV1,
	FriendV2,
	FriendV3,
	FriendV4,
	FriendW1,
	FriendW2,
	FriendW3,
	FriendW4,
	FriendX1,
	FriendX2,
	FriendX3,
	FriendX4,
	EnterCommunity,
	LogoutLabel,
	GameExitLabel,
	Options,
	CompleteAllTasks,
	Tutorial1b,
	Tutorial1c,
	Tutorial2b,
	Tutorial3b,
	Tutorial4b,
	Tutorial6b,
	SkipTutorial,
	Tutorial8b,
	FriendY1,
	FriendY2,
	FriendY3,
	FriendY4,
	FriendZ1,
	FriendZ2,
	FriendZ3,
	FriendZ4,
	SeasonDescription25,
	SeasonDescription26
}
