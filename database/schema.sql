-- The T-SQL schema of the collections database: the tables the jobs read and write, and the
-- stored procedures and scalar function the code calls.

CREATE SCHEMA [EventLogging];
GO

CREATE SCHEMA [General];
GO

CREATE SCHEMA [Collection];
GO

CREATE SCHEMA [Webhooks];
GO

CREATE SCHEMA [Logs];
GO

CREATE TABLE [EventLogging].[Audit] (
    [Id] int NOT NULL IDENTITY,
    [UserId] nvarchar(max) NULL,
    [Type] nvarchar(max) NULL,
    [TableName] nvarchar(max) NULL,
    [DateTime] datetime2 NOT NULL,
    [OldValues] nvarchar(max) NULL,
    [NewValues] nvarchar(max) NULL,
    [AffectedColumns] nvarchar(max) NULL,
    [PrimaryKey] nvarchar(max) NULL,
    CONSTRAINT [PK_Audit] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [General].[BlacklistedWords] (
    [BlackId] int NOT NULL IDENTITY,
    [BlackWord] nvarchar(max) NULL,
    CONSTRAINT [PK_BlacklistedWords] PRIMARY KEY ([BlackId])
);
GO

CREATE TABLE [Collection].[CollectionAgency] (
    [AgencyId] int NOT NULL IDENTITY,
    [AgencyCode] nvarchar(50) NOT NULL,
    [AgencyName] nvarchar(500) NOT NULL,
    [ShortName] nvarchar(50) NULL,
    [MerchantCode] nvarchar(10) NULL,
    [IsActive] bit NOT NULL,
    [IsBIR] bit NOT NULL,
    [IsInternal] bit NOT NULL,
    [CreditAccountName] nvarchar(500) NULL,
    [CreditAccountNumber] nvarchar(50) NULL,
    [CreditBankName] nvarchar(500) NULL,
    [CreditBankBranchName] nvarchar(500) NULL,
    [CreatedBy] nvarchar(100) NULL,
    [CreatedDate] datetime2 NOT NULL,
    CONSTRAINT [PK_CollectionAgency] PRIMARY KEY ([AgencyId])
);
GO

CREATE TABLE [Collection].[CollectionBank] (
    [BankCode] nvarchar(50) NOT NULL,
    [BankId] int NOT NULL IDENTITY,
    [CbnCode] nvarchar(10) NOT NULL,
    [BankName] nvarchar(500) NOT NULL,
    [CreatedBy] nvarchar(100) NOT NULL,
    [CreatedDate] datetime2 NOT NULL,
    [IsActive] bit NOT NULL,
    [IsInternal] bit NULL,
    CONSTRAINT [PK_CollectionBank] PRIMARY KEY ([BankCode])
);
GO

CREATE TABLE [Collection].[CollectionBankBranch] (
    [BranchId] int NOT NULL IDENTITY,
    [BankCode] nvarchar(50) NOT NULL,
    [BranchCode] nvarchar(50) NOT NULL,
    [BranchName] nvarchar(500) NOT NULL,
    [CreatedBy] nvarchar(100) NOT NULL,
    [CreatedDate] datetime2 NOT NULL,
    [IsActive] bit NOT NULL,
    [IsInternal] bit NULL,
    CONSTRAINT [PK_CollectionBankBranch] PRIMARY KEY ([BranchId])
);
GO

CREATE TABLE [Collection].[CollectionChannel] (
    [ChannelCode] nvarchar(50) NOT NULL,
    [ChannelName] nvarchar(max) NOT NULL,
    [IsActive] bit NULL,
    CONSTRAINT [PK_CollectionChannel] PRIMARY KEY ([ChannelCode])
);
GO

CREATE TABLE [Collection].[CollectionMerchantProviderChannel] (
    [MerchantCode] nvarchar(10) NOT NULL,
    [ColProviderCode] nvarchar(50) NOT NULL,
    [ChannelCode] nvarchar(50) NOT NULL,
    [CollectionMerchantProviderChannelId] int NOT NULL IDENTITY,
    [IsActive] bit NOT NULL,
    [IsIcmaReceiptProvided] bit NOT NULL,
    [CreatedBy] nvarchar(40) NOT NULL,
    [CreatedDate] datetime2 NOT NULL,
    CONSTRAINT [PK_CollectionMerchantProviderChannel] PRIMARY KEY ([ColProviderCode], [ChannelCode])
);
GO

CREATE TABLE [Collection].[CollectionProvider] (
    [ColProviderCode] nvarchar(50) NOT NULL,
    [ProviderName] nvarchar(max) NOT NULL,
    [IsActive] bit NULL,
    [RestrictionRequired] bit NOT NULL,
    [RevenueRestrictionRequired] bit NOT NULL,
    [IndividualRestriction] bit NOT NULL,
    [IndividualMonthlyRestrictionAmount] decimal(18,2) NOT NULL,
    [GlobalRestrictionAmount] decimal(18,2) NOT NULL,
    [OneTimeTransactionLimitAmount] decimal(18,2) NOT NULL,
    [PayerIdAssessmentValidationRequired] bit NOT NULL,
    CONSTRAINT [PK_CollectionProvider] PRIMARY KEY ([ColProviderCode])
);
GO

CREATE TABLE [Collection].[CollectionReportModification] (
    [PaymentId] bigint NOT NULL IDENTITY,
    [MerchantCode] nvarchar(10) NOT NULL,
    [ColProviderCode] nvarchar(50) NOT NULL,
    [ChannelCode] nvarchar(50) NOT NULL,
    [PaymentRefNumber] nvarchar(50) NULL,
    [PaymentDate] datetime2 NOT NULL,
    [Amount] decimal(18,2) NOT NULL,
    [PayerName] nvarchar(max) NULL,
    [PayerID] nvarchar(100) NULL,
    [PayerAddress] nvarchar(max) NULL,
    [DepositSlipNumber] nvarchar(50) NULL,
    [TelephoneNumber] nvarchar(max) NULL,
    [PaymentMethodCode] nvarchar(40) NULL,
    [PaymentValueStatusCode] nvarchar(40) NULL,
    [ValueStatus] nvarchar(40) NULL,
    [ValueDate] datetime2 NULL,
    [ReceiptNo] nvarchar(100) NULL,
    [IcmaReceipt] nvarchar(100) NULL,
    [IcmaReceiptDate] datetime2 NULL,
    [RevenueId] bigint NOT NULL,
    [RevenueCode] nvarchar(50) NOT NULL,
    [RevenueName] nvarchar(500) NOT NULL,
    [AgencyId] int NOT NULL,
    [AgencyCode] nvarchar(50) NOT NULL,
    [AgencyName] nvarchar(500) NOT NULL,
    [BankCode] nvarchar(50) NULL,
    [BankName] nvarchar(500) NULL,
    [BranchId] int NULL,
    [BranchCode] nvarchar(50) NULL,
    [BranchName] nvarchar(500) NULL,
    [ChequeNumber] nvarchar(50) NULL,
    [ChequeBankCode] nvarchar(50) NULL,
    [ChequeBankName] nvarchar(500) NULL,
    [PostedBy] nvarchar(max) NULL,
    [CreatedDate] datetime2 NOT NULL,
    [IsReversed] bit NOT NULL,
    [ReversedDate] datetime2 NULL,
    [TransactionReference] nvarchar(50) NULL,
    CONSTRAINT [PK_CollectionReportModification] PRIMARY KEY ([PaymentId])
);
GO

CREATE TABLE [Collection].[CollectionRestrictionValidationLog] (
    [Id] int NOT NULL IDENTITY,
    [PayerId] nvarchar(max) NULL,
    [Amount] decimal(18,2) NOT NULL,
    [RevenueCode] nvarchar(max) NOT NULL,
    [PaymentRefNumber] nvarchar(max) NULL,
    [ColProviderCode] nvarchar(max) NOT NULL,
    [PaymentCode] nvarchar(max) NULL,
    [Success] bit NOT NULL,
    [ValidationDate] datetime2 NOT NULL,
    [NotificationDate] datetime2 NULL,
    [UseForNotification] bit NULL,
    [IsRestricted] bit NOT NULL,
    [RestrictionType] int NOT NULL,
    CONSTRAINT [PK_CollectionRestrictionValidationLog] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [Collection].[CollectionRevenue] (
    [RevenueId] bigint NOT NULL IDENTITY,
    [RevenueCode] nvarchar(50) NOT NULL,
    [RevenueName] nvarchar(500) NOT NULL,
    [AgencyId] int NOT NULL,
    [IsActive] bit NOT NULL,
    [IsBIR] bit NOT NULL,
    [IsInternal] bit NOT NULL,
    [IsForPaymentCode] bit NOT NULL,
    [BillValidationRequired] bit NOT NULL,
    [PayerValidationRequired] bit NOT NULL,
    [ValidationIsOptional] bit NOT NULL,
    [MinimunAmount] decimal(18,2) NULL,
    [CreatedBy] nvarchar(100) NULL,
    [CreatedDate] datetime2 NOT NULL,
    CONSTRAINT [PK_CollectionRevenue] PRIMARY KEY ([RevenueId])
);
GO

CREATE TABLE [Collection].[CollectionSplittedReport] (
    [PaymentRefNumber] nvarchar(50) NOT NULL,
    [PaymentId] bigint NOT NULL IDENTITY,
    [MerchantCode] nvarchar(10) NULL,
    [ColProviderCode] nvarchar(50) NULL,
    [ChannelCode] nvarchar(50) NULL,
    [ParentPaymentRefNumber] nvarchar(50) NULL,
    [PaymentDate] datetime2 NOT NULL,
    [Amount] decimal(18,2) NOT NULL,
    [AmountUsed] decimal(18,2) NOT NULL,
    [Balance] AS ([Amount] - [AmountUsed]),
    [PayerName] nvarchar(250) NULL,
    [PayerID] nvarchar(100) NULL,
    [PayerUtin] nvarchar(100) NULL,
    [PayerAddress] nvarchar(250) NULL,
    [DepositSlipNumber] nvarchar(150) NULL,
    [TelephoneNumber] nvarchar(20) NULL,
    [PaymentMethodCode] nvarchar(40) NULL,
    [PaymentValueStatusCode] nvarchar(40) NULL,
    [ValueStatus] nvarchar(40) NULL,
    [ValueDate] datetime2 NULL,
    [ReceiptNo] nvarchar(100) NULL,
    [ReceiptDate] datetime2 NULL,
    [IcmaReceipt] nvarchar(100) NULL,
    [IcmaReceiptDate] datetime2 NULL,
    [RevenueCode] nvarchar(50) NULL,
    [RevenueName] nvarchar(250) NULL,
    [AgencyCode] nvarchar(50) NULL,
    [AgencyName] nvarchar(250) NULL,
    [BankCode] nvarchar(50) NULL,
    [BankName] nvarchar(250) NULL,
    [BranchCode] nvarchar(50) NULL,
    [BranchName] nvarchar(250) NULL,
    [ChequeNumber] nvarchar(50) NULL,
    [ChequeBankCode] nvarchar(50) NULL,
    [ChequeBankName] nvarchar(250) NULL,
    [PostedBy] nvarchar(250) NULL,
    [CreatedDate] datetime2 NOT NULL,
    [IsReversed] bit NOT NULL,
    [ReversedDate] datetime2 NULL,
    [ReversalId] nvarchar(100) NULL,
    [SplittedOn] datetime2 NOT NULL,
    [SplittedBy] nvarchar(250) NULL,
    [TransactionReference] nvarchar(50) NULL,
    [AssessmentNo] nvarchar(250) NULL,
    [ControlNumber] nvarchar(100) NULL,
    [PaymentPeriod] nvarchar(150) NULL,
    [IsModified] bit NULL,
    [IsUsed] bit NULL,
    [NormalisedBy] nvarchar(250) NULL,
    [NormalisedDate] datetime2 NULL,
    [PlatformCode] nvarchar(10) NULL,
    [IsPaymentPeriodSplitted] bit NOT NULL,
    [IsPushedToPlatformOwner] bit NOT NULL,
    [IsRepositoryUpdate] bit NULL,
    [CurrencyCode] nvarchar(5) NULL,
    [SentToRoadTaxesTblOn] datetime2 NULL,
    [SentToRoadTaxesTbl] bit NOT NULL,
    [IsDateExtended] bit NULL,
    [IsPushedToPayersLedger] bit NOT NULL,
    [SentToCollectionReport] bit NOT NULL,
    [PrintLocalApproved] bit NOT NULL,
    CONSTRAINT [PK_CollectionSplittedReport] PRIMARY KEY ([PaymentRefNumber])
);
GO

CREATE TABLE [Collection].[FRSCVehicleOwnership] (
    [Reference] nvarchar(255) NOT NULL,
    [VehicleOwnershipId] bigint NOT NULL IDENTITY,
    [CustomerName] nvarchar(255) NULL,
    [CustomerPhoneNumber] nvarchar(20) NULL,
    [Amount] decimal(18,2) NOT NULL,
    [ServiceName] nvarchar(255) NULL,
    [PlateNumber] nvarchar(50) NULL,
    [VehicleMake] nvarchar(255) NULL,
    [VehicleModel] nvarchar(255) NULL,
    [VehicleCategory] nvarchar(255) NULL,
    [VehicleType] nvarchar(255) NULL,
    [ServiceDate] datetime2 NOT NULL,
    [CustomerAddress] nvarchar(255) NULL,
    [Center] nvarchar(255) NULL,
    [ReceivedOn] datetime2 NOT NULL,
    [IsDownloadedToPDMS] bit NOT NULL,
    CONSTRAINT [PK_FRSCVehicleOwnership] PRIMARY KEY ([Reference])
);
GO

CREATE TABLE [General].[LinkedOptionsValue] (
    [Id] int NOT NULL IDENTITY,
    [Domain] nvarchar(100) NULL,
    [Name] nvarchar(100) NULL,
    [Value] nvarchar(max) NULL,
    CONSTRAINT [PK_LinkedOptionsValue] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [Collection].[Merchant] (
    [MerchantCode] nvarchar(10) NOT NULL,
    [MerchantId] int NOT NULL IDENTITY,
    [MerchantName] nvarchar(500) NOT NULL,
    [MerchantLogo] nvarchar(max) NULL,
    [PhoneNumber] nvarchar(500) NULL,
    [EmailAddress] nvarchar(500) NULL,
    [CreatedBy] nvarchar(100) NOT NULL,
    [CreatedDate] datetime2 NOT NULL,
    [IsActive] bit NOT NULL,
    CONSTRAINT [PK_Merchant] PRIMARY KEY ([MerchantCode])
);
GO

CREATE TABLE [Webhooks].[OutboxMessages] (
    [Id] uniqueidentifier NOT NULL,
    [DestinationUrl] nvarchar(max) NOT NULL,
    [Payload] nvarchar(max) NOT NULL,
    [RetryCount] int NOT NULL,
    [ResponseStatusCode] int NULL,
    [ResponseJson] nvarchar(max) NULL,
    [Status] int NOT NULL,
    [Action] int NOT NULL,
    [Success] bit NULL,
    [NextAttemptTime] datetime2 NULL,
    [ErrorMessage] nvarchar(max) NULL,
    [CreatedAt] datetime2 NOT NULL,
    [EventType] nvarchar(max) NULL,
    [EntityIdentifier] nvarchar(max) NULL,
    [WebhookSubscriptionId] uniqueidentifier NOT NULL,
    CONSTRAINT [PK_OutboxMessages] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [Collection].[PaymentMethod] (
    [PaymentMethodCode] nvarchar(40) NOT NULL,
    [PaymentMethodName] nvarchar(500) NOT NULL,
    CONSTRAINT [PK_PaymentMethod] PRIMARY KEY ([PaymentMethodCode])
);
GO

CREATE TABLE [Collection].[PaymentOnlineRevenueException] (
    [RevenueCode] nvarchar(50) NOT NULL,
    [PaymentOnlineRevenueExceptionId] bigint NOT NULL IDENTITY,
    [IsActive] bit NOT NULL,
    CONSTRAINT [PK_PaymentOnlineRevenueException] PRIMARY KEY ([RevenueCode])
);
GO

CREATE TABLE [Collection].[PaymentProviderAgencyException] (
    [AgencyCode] nvarchar(50) NOT NULL,
    [SecretKey] nvarchar(50) NOT NULL,
    [PaymentProviderAgencyExceptionId] bigint NOT NULL IDENTITY,
    [IsActive] bit NOT NULL,
    CONSTRAINT [PK_PaymentProviderAgencyException] PRIMARY KEY ([AgencyCode], [SecretKey])
);
GO

CREATE TABLE [Collection].[PaymentValueStatus] (
    [PaymentValueStatusCode] nvarchar(450) NOT NULL,
    [PaymentValueStatusName] nvarchar(max) NULL,
    CONSTRAINT [PK_PaymentValueStatus] PRIMARY KEY ([PaymentValueStatusCode])
);
GO

CREATE TABLE [Collection].[PostedTransactionError] (
    [ErrorID] bigint NOT NULL IDENTITY,
    [ExceptionMessage] nvarchar(max) NULL,
    [PostDetails] bit NULL,
    [PostedDate] datetime2 NULL,
    [MerchantCode] nvarchar(max) NULL,
    CONSTRAINT [PK_PostedTransactionError] PRIMARY KEY ([ErrorID])
);
GO

CREATE TABLE [dbo].[RoadTaxesRecord] (
    [Id] int NOT NULL IDENTITY,
    [DateCreated] datetime2 NULL,
    [TransactionRefNo] nvarchar(350) NULL,
    [Amount] decimal(18,2) NULL,
    [Name] nvarchar(max) NULL,
    [Address] nvarchar(max) NULL,
    [Phone] nvarchar(150) NULL,
    [TransactionTypeCode] nvarchar(500) NULL,
    [TransactionTypeName] nvarchar(500) NULL,
    [VehicleNo] nvarchar(max) NULL,
    [VehicleType] nvarchar(max) NULL,
    [VehicleMake] nvarchar(max) NULL,
    [VehicleModel] nvarchar(max) NULL,
    [VehicleColor] nvarchar(max) NULL,
    [VehicleEngineNo] nvarchar(max) NULL,
    [VehicleChasisNo] nvarchar(max) NULL,
    [StateRegistered] nvarchar(50) NULL,
    [OwnersStateofResidence] nvarchar(50) NULL,
    [ProcessingPoint] nvarchar(150) NULL,
    [EngineCapacity] nvarchar(max) NULL,
    [IssueDate] nvarchar(50) NULL,
    [ExpiryDate] nvarchar(50) NULL,
    [TransDate] nvarchar(50) NULL,
    [RevenueCode] nvarchar(500) NULL,
    [RevenueName] nvarchar(500) NULL,
    [AgencyCode] nvarchar(500) NULL,
    [AgencyName] nvarchar(500) NULL,
    [PaymentRefNumber] nvarchar(500) NULL,
    [IsSplited] bit NULL,
    [DateSplited] datetime2 NULL,
    [UpdateFRSC] bit NULL,
    [UniqueReference] nvarchar(max) NOT NULL,
    [IsSentToVIS] bit NOT NULL,
    [SentToVISOn] datetime2 NULL,
    [VISResponseMsg] nvarchar(100) NULL,
    [VISResponseStatus] bit NOT NULL,
    [DateUpdatedFRSC] datetime2 NULL,
    [NotifyAutoReg] bit NOT NULL,
    [NotifyAutoRegOn] datetime2 NULL,
    [NotifyAutoRegMsg] nvarchar(100) NULL,
    [IsDownloadedToPDMS] bit NOT NULL,
    CONSTRAINT [PK_RoadTaxesRecord] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [dbo].[RoadTaxesRevenue] (
    [RoadTaxesRevenueId] bigint NOT NULL IDENTITY,
    [RevenueCode] nvarchar(50) NOT NULL,
    [RevenueName] nvarchar(500) NOT NULL,
    [CreatedBy] nvarchar(100) NULL,
    [CreatedDate] datetime2 NULL,
    [IsActive] bit NULL,
    CONSTRAINT [PK_RoadTaxesRevenue] PRIMARY KEY ([RoadTaxesRevenueId])
);
GO

CREATE TABLE [dbo].[RoadTaxesTransactionDetails] (
    [Id] bigint NOT NULL IDENTITY,
    [TransactionRefNo] nvarchar(100) NOT NULL,
    [ProductName] nvarchar(100) NOT NULL,
    [ProductCode] nvarchar(100) NOT NULL,
    [Amount] decimal(18,2) NOT NULL,
    [ProductPaymentRefNumber] nvarchar(max) NULL,
    [CreationTime] datetime2 NOT NULL,
    [IsDownloadedToPDMS] bit NOT NULL,
    CONSTRAINT [PK_RoadTaxesTransactionDetails] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [Webhooks].[Subscription] (
    [Id] uniqueidentifier NOT NULL,
    [EventType] nvarchar(max) NOT NULL,
    [DestinationUrl] nvarchar(max) NOT NULL,
    [EndPointName] nvarchar(max) NOT NULL,
    [ClientName] nvarchar(max) NOT NULL,
    [IsActive] bit NOT NULL,
    [CreatedAt] datetime2 NOT NULL,
    CONSTRAINT [PK_Subscription] PRIMARY KEY ([Id])
);
GO

CREATE TABLE [Collection].[ReversedCollection] (
    [ReversedCollectionId] bigint NOT NULL IDENTITY,
    [MerchantCode] nvarchar(10) NOT NULL,
    [ColProviderCode] nvarchar(50) NOT NULL,
    [ChannelCode] nvarchar(50) NOT NULL,
    [PaymentRefNumber] nvarchar(50) NOT NULL,
    [PaymentDate] datetime2 NOT NULL,
    [Amount] decimal(18,2) NOT NULL,
    [PayerName] nvarchar(max) NULL,
    [PayerID] nvarchar(max) NULL,
    [DepositSlipNumber] nvarchar(150) NULL,
    [TelephoneNumber] nvarchar(max) NULL,
    [PaymentMethodCode] nvarchar(40) NULL,
    [PaymentValueStatusCode] nvarchar(40) NULL,
    [ValueStatus] nvarchar(40) NULL,
    [ValueDate] datetime2 NULL,
    [ReceiptNo] nvarchar(100) NULL,
    [IcmaReceipt] nvarchar(100) NULL,
    [RevenueId] bigint NOT NULL,
    [RevenueCode] nvarchar(50) NULL,
    [RevenueName] nvarchar(max) NULL,
    [AgencyId] bigint NOT NULL,
    [AgencyCode] nvarchar(50) NULL,
    [AgencyName] nvarchar(max) NULL,
    [BankCode] nvarchar(50) NULL,
    [BankName] nvarchar(max) NULL,
    [BranchId] int NULL,
    [BranchCode] nvarchar(50) NULL,
    [BranchName] nvarchar(max) NULL,
    [ChequeNumber] nvarchar(50) NULL,
    [ChequeBankCode] nvarchar(50) NULL,
    [ChequeBankName] nvarchar(500) NULL,
    [PostedBy] nvarchar(max) NULL,
    [CreatedDate] datetime2 NOT NULL,
    [IsReversed] bit NOT NULL,
    [ReversedDate] datetime2 NOT NULL,
    [ReversalId] nvarchar(100) NULL,
    [ReversalComment] nvarchar(max) NULL,
    [TransactionReference] nvarchar(50) NULL,
    [NormalisedBy] nvarchar(500) NULL,
    [NormalisedDate] datetime2 NULL,
    [UserId] int NULL,
    [PlatformCode] nvarchar(10) NULL,
    CONSTRAINT [PK_ReversedCollection] PRIMARY KEY ([ReversedCollectionId])
);
GO

CREATE TABLE [Collection].[CollectionReport] (
    [PaymentRefNumber] nvarchar(50) NOT NULL,
    [PaymentId] bigint NOT NULL IDENTITY,
    [MerchantCode] nvarchar(10) NOT NULL,
    [ColProviderCode] nvarchar(50) NOT NULL,
    [ChannelCode] nvarchar(50) NOT NULL,
    [PaymentDate] datetime2 NOT NULL,
    [Amount] decimal(18,2) NOT NULL,
    [PayerName] nvarchar(max) NULL,
    [PayerID] nvarchar(max) NULL,
    [PayerAddress] nvarchar(max) NULL,
    [DepositSlipNumber] nvarchar(150) NULL,
    [TelephoneNumber] nvarchar(max) NULL,
    [PaymentMethodCode] nvarchar(40) NULL,
    [PaymentValueStatusCode] nvarchar(40) NULL,
    [ValueStatus] nvarchar(40) NULL,
    [ValueDate] datetime2 NULL,
    [ReceiptNo] nvarchar(100) NULL,
    [ReceiptDate] datetime2 NULL,
    [IcmaReceipt] nvarchar(100) NULL,
    [IcmaReceiptDate] datetime2 NULL,
    [RevenueId] bigint NOT NULL,
    [RevenueCode] nvarchar(50) NOT NULL,
    [RevenueName] nvarchar(max) NOT NULL,
    [AgencyId] int NOT NULL,
    [AgencyCode] nvarchar(50) NOT NULL,
    [AgencyName] nvarchar(max) NOT NULL,
    [BankCode] nvarchar(50) NULL,
    [BankName] nvarchar(max) NULL,
    [BranchId] int NULL,
    [BranchCode] nvarchar(50) NULL,
    [BranchName] nvarchar(max) NULL,
    [ChequeNumber] nvarchar(50) NULL,
    [ChequeBankCode] nvarchar(50) NULL,
    [ChequeBankName] nvarchar(500) NULL,
    [PostedBy] nvarchar(max) NULL,
    [CreatedDate] datetime2 NOT NULL,
    [IsReversed] bit NOT NULL,
    [ReversedDate] datetime2 NULL,
    [ReversalId] nvarchar(100) NULL,
    [TransactionReference] nvarchar(50) NULL,
    [AssessmentNo] nvarchar(350) NULL,
    [ControlNumber] nvarchar(100) NULL,
    [PaymentPeriod] nvarchar(max) NULL,
    [Exception] nvarchar(max) NULL,
    [IsModified] bit NULL,
    [IsUsed] bit NULL,
    [IsSplitted] bit NULL,
    [PayerUtin] nvarchar(100) NULL,
    [NormalisedBy] nvarchar(500) NULL,
    [NormalisedDate] datetime2 NULL,
    [UserId] int NULL,
    [PlatformCode] nvarchar(10) NULL,
    [Balance] decimal(18,2) NULL,
    [StateCode] int NULL,
    [IsPaymentPeriodSplitted] bit NOT NULL,
    [IsPushedToPlatformOwner] bit NOT NULL,
    [FinalUTIN] nvarchar(40) NULL,
    [IsRepositoryUpdate] bit NULL,
    [CurrencyCode] nvarchar(5) NOT NULL,
    [AmountUsed] decimal(18,2) NULL,
    [AmountPayUsed] AS (ISNULL([AmountUsed], 0)),
    [IsDateExtended] bit NULL,
    [IsPushedToPayersLedger] bit NOT NULL,
    [IsReconciliationDownloadable] bit NOT NULL,
    [ReversalReason] nvarchar(100) NULL,
    [OldTaxSmartAssessmentNo] nvarchar(max) NULL,
    [IsDownloadedToPDMS] bit NOT NULL,
    [SentToRoadTaxesTblOn] datetime2 NULL,
    [SentToRoadTaxesTbl] bit NOT NULL,
    [PaymentBalance] AS ([Amount] - ISNULL([AmountUsed], 0)),
    [UsedByPlatform] nvarchar(400) NULL,
    [DepartmentID] int NULL,
    [StateID] int NULL,
    [LocationID] int NULL,
    [AgencyBranchID] int NULL,
    [IsModificationAllowed] bit NULL,
    [ModificationTypeId] int NULL,
    [ModificationApprovedBy] nvarchar(max) NULL,
    [ModificationApprovedAt] datetime2 NULL,
    [ModificationSupportDocument] nvarchar(max) NULL,
    [source] nvarchar(50) NULL,
    [PaymentRefBatch] nvarchar(100) NULL,
    [DBT] nvarchar(100) NULL,
    [InstantConfirmationToken] nvarchar(500) NULL,
    [RevenueBalance] decimal(18,2) NULL,
    CONSTRAINT [PK_CollectionReport] PRIMARY KEY ([PaymentRefNumber])
);
GO

CREATE TABLE [Collection].[CollectionReportException] (
    [ExceptionID] bigint NOT NULL IDENTITY,
    [ErrorID] bigint NULL,
    [MerchantCode] nvarchar(10) NULL,
    [ColProviderCode] nvarchar(50) NULL,
    [ChannelCode] nvarchar(50) NULL,
    [PaymentRefNumber] nvarchar(50) NULL,
    [PaymentDate] datetime2 NOT NULL,
    [Amount] decimal(18,2) NOT NULL,
    [PayerName] nvarchar(max) NULL,
    [PayerID] nvarchar(max) NULL,
    [DepositSlipNumber] nvarchar(150) NULL,
    [TelephoneNumber] nvarchar(max) NULL,
    [PaymentMethodCode] nvarchar(40) NULL,
    [PaymentValueStatusCode] nvarchar(40) NULL,
    [ValueStatus] nvarchar(40) NULL,
    [ValueDate] datetime2 NULL,
    [ReceiptNo] nvarchar(100) NULL,
    [IcmaReceipt] nvarchar(100) NULL,
    [RevenueId] bigint NOT NULL,
    [RevenueCode] nvarchar(50) NULL,
    [RevenueName] nvarchar(max) NULL,
    [AgencyId] bigint NOT NULL,
    [AgencyCode] nvarchar(50) NULL,
    [AgencyName] nvarchar(max) NULL,
    [BankCode] nvarchar(50) NULL,
    [BankName] nvarchar(max) NULL,
    [BranchId] int NULL,
    [BranchCode] nvarchar(50) NULL,
    [BranchName] nvarchar(max) NULL,
    [ChequeNumber] nvarchar(50) NULL,
    [ChequeBankCode] nvarchar(50) NULL,
    [ChequeBankName] nvarchar(500) NULL,
    [PostedBy] nvarchar(max) NULL,
    [CreatedDate] datetime2 NOT NULL,
    [IsReversed] bit NOT NULL,
    [TransactionReference] nvarchar(50) NULL,
    [ExceptionMessage] nvarchar(max) NULL,
    CONSTRAINT [PK_CollectionReportException] PRIMARY KEY ([ExceptionID])
);
GO

CREATE TABLE [Collection].[CollectionReportNormalisation] (
    [PaymentRefNumber] nvarchar(50) NOT NULL,
    [PayerUtin] nvarchar(100) NULL,
    [PayerName] nvarchar(500) NULL,
    [NormalisedBy] nvarchar(500) NULL,
    [NormalisedDate] datetime2 NOT NULL,
    [PlatformCode] nvarchar(10) NULL,
    [UserId] int NULL,
    [FinalUTIN] nvarchar(40) NULL,
    CONSTRAINT [PK_CollectionReportNormalisation] PRIMARY KEY ([PaymentRefNumber])
);
GO

CREATE TABLE [dbo].[tblCollectionReport_Valmefen] (
    [PaymentId] bigint NOT NULL IDENTITY,
    [Provider] nvarchar(max) NULL,
    [Channel] nvarchar(max) NULL,
    [PaymentRefNumber] nvarchar(50) NULL,
    [DepositSlipNumber] nvarchar(max) NULL,
    [PaymentDate] datetime2 NULL,
    [PayerID] nvarchar(300) NULL,
    [PayerName] nvarchar(max) NULL,
    [PayerAddress] nvarchar(max) NULL,
    [TelephoneNumber] nvarchar(max) NULL,
    [Amount] decimal(18,2) NULL,
    [PaymentMethod] nvarchar(max) NULL,
    [ChequeNumber] nvarchar(max) NULL,
    [ChequeValueDate] datetime2 NULL,
    [ChequeBankCodeListID] nvarchar(max) NULL,
    [ChequeBankCodeName] nvarchar(max) NULL,
    [ChequeStatus] nvarchar(max) NULL,
    [DateChequeReturned] datetime2 NULL,
    [TownListID] nvarchar(max) NULL,
    [TownName] nvarchar(max) NULL,
    [ReceiptNo] nvarchar(max) NULL,
    [ReceiptDate] datetime2 NULL,
    [PostedBy] nvarchar(max) NULL,
    [Status] nvarchar(max) NULL,
    [StationCode] nvarchar(max) NULL,
    [EReceiptsDate] datetime2 NULL,
    [EReceipts] nvarchar(max) NULL,
    [ICMAeReceipts] nvarchar(50) NULL,
    [AmountWords] nvarchar(max) NULL,
    [ReceiptDownloadStatus] nvarchar(max) NULL,
    [GeneratedBy] nvarchar(max) NULL,
    [PrintedBy] nvarchar(max) NULL,
    [PrintedDate] datetime2 NULL,
    [ControlNumber] nvarchar(max) NULL,
    [CentralDownload] nvarchar(max) NULL,
    [DateCreated] datetime2 NULL,
    [DateUpdated] datetime2 NULL,
    [ApplicationID] int NULL,
    [AssessmentNumber] nvarchar(max) NULL,
    [DateNormalised] datetime2 NULL,
    [NormalisedBy] nvarchar(50) NULL,
    [RoadTaxTransferStatus] nvarchar(50) NULL,
    [RevenueCode] nvarchar(300) NULL,
    [RevenueName] nvarchar(max) NULL,
    [AgencyCode] nvarchar(300) NULL,
    [AgencyName] nvarchar(max) NULL,
    [BankCode] nvarchar(300) NULL,
    [BankName] nvarchar(max) NULL,
    [BranchCode] nvarchar(300) NULL,
    [BranchName] nvarchar(max) NULL,
    [UpdateMessage] nvarchar(max) NULL,
    [ReversalID] nvarchar(max) NULL,
    [IsBulk] nvarchar(50) NULL,
    [IsBreakDown] nvarchar(50) NULL,
    [MappingConditionDescription] nvarchar(max) NULL,
    [ConsultantsDownloadStatus] nvarchar(50) NULL,
    [Approval] nvarchar(max) NULL,
    [DateApproved] datetime2 NULL,
    [ApprovedBy] nvarchar(max) NULL,
    [DateUsed] datetime2 NULL,
    [UsedBy] nvarchar(max) NULL,
    [UploadStatus] nvarchar(max) NULL,
    [HomeOwnersStatus] nvarchar(50) NULL,
    [OGVASUploadStatus] bit NULL,
    [Memo] nvarchar(max) NULL,
    [TaxSmartDownloadStatus] nvarchar(max) NULL,
    [CMUDownloadStatus] nvarchar(50) NULL,
    [DebitTranID] nvarchar(100) NULL,
    [CurrencyCode] nvarchar(5) NULL,
    [MerchantCode] nvarchar(10) NULL,
    [IsMigrated] bit NULL,
    [ProviderCode] nvarchar(20) NULL,
    [ChannelCode] nvarchar(20) NULL,
    [PaymentMethodCode] nvarchar(20) NULL,
    [PaymentValueStatusCode] nvarchar(20) NULL,
    [ValueStatus] nvarchar(20) NULL,
    [RevenueId] bigint NULL,
    [AgencyId] bigint NULL,
    [BranchId] bigint NULL,
    CONSTRAINT [PK_tblCollectionReport_Valmefen] PRIMARY KEY ([PaymentId])
);
GO

CREATE TABLE [Collection].[CollectionPlatform] (
    [PlatformCode] nvarchar(10) NOT NULL,
    [PlatformName] nvarchar(500) NOT NULL,
    [IsActive] bit NOT NULL,
    [CreatedBy] nvarchar(500) NOT NULL,
    [CreatedDate] datetime2 NOT NULL,
    [ProviderName] nvarchar(500) NOT NULL,
    [PlatformTypeId] int NULL,
    [ServiceUrl] nvarchar(500) NULL,
    [StartDate] datetime2 NULL,
    [Username] nvarchar(100) NULL,
    [Password] nvarchar(500) NULL,
    [IpAddress] nvarchar(40) NULL,
    CONSTRAINT [PK_CollectionPlatform] PRIMARY KEY ([PlatformCode])
);
GO

CREATE TABLE [Logs].[PaymentCollectionsService] (
    [Id] int NOT NULL IDENTITY,
    [Message] nvarchar(max) NULL,
    [MessageTemplate] nvarchar(max) NULL,
    [Level] nvarchar(128) NULL,
    [TimeStamp] datetime NOT NULL,
    [Exception] nvarchar(max) NULL,
    [Properties] nvarchar(max) NULL,
    CONSTRAINT [PK_PaymentCollectionsService] PRIMARY KEY ([Id])
);
GO

-- The next revenue code: the agency code, when one is given, followed by the next revenue number.
CREATE FUNCTION [Collection].[GenerateRevenueCode] (@MerchantCode nvarchar(10), @AgencyCode nvarchar(50))
RETURNS nvarchar(50)
AS
BEGIN
    RETURN (SELECT ISNULL(@AgencyCode, '') + CAST(ISNULL(MAX([RevenueId]), 0) + 1 AS nvarchar(20)) FROM [Collection].[CollectionRevenue]);
END
GO

-- The merchant's payments on a platform that still wait for their assessment and payer.
CREATE PROCEDURE [Collection].[GetAutoCollectionReportDetails] @MerchantCode nvarchar(10), @PlatformCode nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT [PaymentRefNumber], [AssessmentNo], [Amount], [PayerUtin], [PayerName]
    FROM [Collection].[CollectionReport]
    WHERE [MerchantCode] = @MerchantCode AND [PlatformCode] = @PlatformCode AND [IsReversed] = 0 AND [IsPushedToPlatformOwner] = 0;
END
GO

-- Sets the assessment and payer of a payment; @ErrId is 1 when the payment was updated.
CREATE PROCEDURE [Collection].[UpdateAutoPaymentDetails] @PaymentRefNumber nvarchar(50), @MerchantCode nvarchar(10), @AssessmentNo nvarchar(350),
    @PayerUtin nvarchar(100), @ErrMsg nvarchar(100) OUTPUT, @ErrId int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS (SELECT 1 FROM [Collection].[CollectionReport] WHERE [PaymentRefNumber] = @PaymentRefNumber AND [MerchantCode] = @MerchantCode AND [IsReversed] = 0)
    BEGIN
        SET @ErrId = -1;
        SET @ErrMsg = N'Payment Ref. No. ' + @PaymentRefNumber + N' not found.';
        RETURN;
    END
    UPDATE [Collection].[CollectionReport]
    SET [AssessmentNo] = @AssessmentNo, [PayerUtin] = @PayerUtin, [IsPushedToPlatformOwner] = 1
    WHERE [PaymentRefNumber] = @PaymentRefNumber AND [MerchantCode] = @MerchantCode;
    SET @ErrId = 1;
    SET @ErrMsg = N'Payment details updated successfully.';
END
GO
