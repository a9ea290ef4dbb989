-- Stand-in for the main royalty-fund system's detail table, which that system fills and the
-- procedure RoyaltyFundDetailByPublishStartDate reads: its plainest form, the columns the procedure selects.
CREATE TABLE IF NOT EXISTS RoyaltyFundDetails (
    Id char(36) NOT NULL PRIMARY KEY,
    ApplicationId char(36) NOT NULL,
    AuthorId char(36) NOT NULL,
    AuthorName longtext NULL,
    AuthorPseudonym longtext NULL,
    RoleName longtext NULL,
    ArticleType longtext NULL,
    Ref longtext NULL,
    ArticleId char(36) NULL,
    RoyaltyTypeId char(36) NULL,
    StandardRoyaltyTypeId char(36) NULL,
    DepartmentGroupId char(36) NULL,
    ParentId char(36) NULL,
    ParentStatus int NULL,
    PublishStartDate datetime(6) NOT NULL,
    RoyaltyCoefficient float NOT NULL
);
