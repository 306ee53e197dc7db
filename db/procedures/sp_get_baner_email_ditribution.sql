SELECT link_banner FROM BannerEmailDistribution WHERE IsActive = 1 ORDER BY ID DESC LIMIT 1;
