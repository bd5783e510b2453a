-- The page's tables; loading it again keeps what they hold.
CREATE TABLE IF NOT EXISTS productlevel (
    ProductLevelID INT PRIMARY KEY,
    ProductLevelName VARCHAR(100) NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The inventories that each staff role may view for stock.
CREATE TABLE IF NOT EXISTS staffrole_viewinventory (
    StaffRoleID INT NOT NULL,
    ProductLevelID INT NOT NULL REFERENCES productlevel (ProductLevelID),
    PRIMARY KEY (StaffRoleID, ProductLevelID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS materialgroup (
    MaterialGroupID INT PRIMARY KEY,
    MaterialGroupCode VARCHAR(20) NOT NULL,
    MaterialGroupName VARCHAR(100) NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS materialdept (
    MaterialDeptID INT PRIMARY KEY,
    MaterialGroupID INT NOT NULL REFERENCES materialgroup (MaterialGroupID),
    MaterialDeptName VARCHAR(100) NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS materials (
    MaterialID INT PRIMARY KEY,
    MaterialCode VARCHAR(20) NOT NULL,
    MaterialName VARCHAR(200) NOT NULL,
    MaterialDeptID INT NOT NULL REFERENCES materialdept (MaterialDeptID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Counting types, a name per language.
CREATE TABLE IF NOT EXISTS stockcounttype (
    StockCountTypeID INT NOT NULL,
    LangID INT NOT NULL,
    StockCountName VARCHAR(100) NOT NULL,
    PRIMARY KEY (StockCountTypeID, LangID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT IGNORE INTO stockcounttype VALUES
    (1, 1, 'นับรายวัน'), (1, 2, 'Daily'),
    (2, 1, 'นับรายสัปดาห์'), (2, 2, 'Weekly'),
    (3, 1, 'นับรายเดือน'), (3, 2, 'Monthly');

-- The materials that each counting type counts at each inventory.
CREATE TABLE IF NOT EXISTS stockcountconfig (
    ProductLevelID INT NOT NULL REFERENCES productlevel (ProductLevelID),
    StockCountTypeID INT NOT NULL,
    MaterialID INT NOT NULL REFERENCES materials (MaterialID),
    PRIMARY KEY (ProductLevelID, StockCountTypeID, MaterialID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- The materials whose remaining amount stock counting shows at each inventory.
CREATE TABLE IF NOT EXISTS materialshowamount (
    ProductLevelID INT NOT NULL REFERENCES productlevel (ProductLevelID),
    MaterialID INT NOT NULL REFERENCES materials (MaterialID),
    PRIMARY KEY (ProductLevelID, MaterialID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
