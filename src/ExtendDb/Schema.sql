-- The extension database (MariaDB): the tables as RoyaltyFundsMngExtendDbContext maps them, and the
-- procedure that reads a period of royalty details from the main system's table RoyaltyFundDetails.
CREATE TABLE IF NOT EXISTS ETLRoyaltyFundDetails (
    Id char(36) NOT NULL PRIMARY KEY,
    DetailId char(36) NOT NULL,
    ApplicationId char(36) NOT NULL,
    Month int NOT NULL,
    Year int NOT NULL,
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
    RoyaltyCoefficient float NOT NULL,
    CreatedBy char(36) NOT NULL,
    CreatedDate datetime(6) NOT NULL
);

CREATE TABLE IF NOT EXISTS ETLStaticRoyalFundDetailByAuthors (
    Id char(36) NOT NULL PRIMARY KEY,
    ApplicationId char(36) NOT NULL,
    AuthorId char(36) NOT NULL,
    AuthorName longtext NULL,
    AuthorPseudonym longtext NULL,
    RoleName longtext NULL,
    ArticleType longtext NULL,
    Month int NOT NULL,
    Year int NOT NULL,
    Description longtext NULL,
    Deductible double NULL,
    RemainingCoefficient double NULL,
    TotalMoney double NULL,
    Audio double NULL,
    PageManager double NULL,
    Exploit double NULL,
    SupportiveWords double NULL,
    ExceedanceBonus double NULL,
    MonthlyQualityReward double NULL,
    TotalAmount double NULL,
    StaticsByMonthJson longtext NULL,
    CreatedBy char(36) NOT NULL,
    CreatedDate datetime(6) NOT NULL
);

DROP PROCEDURE IF EXISTS RoyaltyFundDetailByPublishStartDate;
DELIMITER //
-- The details of one application published from fromDate to toDate, both included.
CREATE PROCEDURE RoyaltyFundDetailByPublishStartDate(IN applicationId char(36), IN fromDate datetime, IN toDate datetime)
BEGIN
    SELECT d.Id AS DetailId, d.ApplicationId, d.AuthorId, d.AuthorName, d.AuthorPseudonym, d.RoleName,
           d.ArticleType, d.Ref, d.ArticleId, d.RoyaltyTypeId, d.StandardRoyaltyTypeId, d.DepartmentGroupId,
           d.ParentId, d.ParentStatus, d.PublishStartDate, d.RoyaltyCoefficient
    FROM RoyaltyFundDetails d
    WHERE d.ApplicationId = applicationId AND d.PublishStartDate BETWEEN fromDate AND toDate;
END //
DELIMITER ;
