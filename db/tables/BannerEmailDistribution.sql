-- The banner link at the foot of distribution e-mails (sp_get_baner_email_ditribution).
CREATE TABLE "BannerEmailDistribution" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "link_banner" NVARCHAR,
    "IsActive" BIT
);
