-- Component database of EqState1: creates Components.mdf, its table tbl_Comps and the starting rows,
-- then detaches the file so that the program's connection string can attach it.
-- sqlcmd -S "(LocalDB)\MSSQLLocalDB" -i Components.sql -v DataDir="C:\path\to\folder"
-- MainWindow reads columns 2..15 by position, Window2 by name, and Update writes column i from
-- slot i - 2, so the columns keep this order. Antoine: P in bar = 0.01 * exp(A - B / (t in C + C)).
CREATE DATABASE Components
    ON (NAME = Components, FILENAME = '$(DataDir)\Components.mdf')
    LOG ON (NAME = Components_log, FILENAME = '$(DataDir)\Components_log.ldf');
GO
USE Components;
GO
CREATE TABLE tbl_Comps (
    ID INT IDENTITY(1, 1) PRIMARY KEY,
    Component NVARCHAR(50) NOT NULL,
    MolWt FLOAT NULL,
    SpecGrav FLOAT NULL,
    MeltPt FLOAT NULL,
    BoilPt FLOAT NULL,
    CritTemp FLOAT NULL,
    CritPress FLOAT NULL,
    CritVol FLOAT NULL,
    Acentric FLOAT NULL,
    K1 FLOAT NULL,
    K2 FLOAT NULL,
    K3 FLOAT NULL,
    AntA FLOAT NULL,
    AntB FLOAT NULL,
    AntC FLOAT NULL,
    FormHeat FLOAT NULL,
    FusHeat FLOAT NULL,
    VapHeat FLOAT NULL,
    CpA FLOAT NULL,
    CpB FLOAT NULL,
    CpC FLOAT NULL,
    CpD FLOAT NULL
);
GO
INSERT INTO tbl_Comps (Component, MolWt, MeltPt, BoilPt, CritTemp, CritPress, CritVol, Acentric, K1, AntA, AntB, AntC)
VALUES
    ('Water', 18.015, 0, 100, 647.1, 220.55, 55.9, 0.345, -0.06635, 16.3872, 3885.70, 230.170),
    ('Benzene', 78.114, 5.5, 80.1, 562.2, 48.98, 259, 0.210, 0.07019, 13.7819, 2726.81, 217.572),
    ('Ethanol', 46.069, -114.1, 78.3, 513.9, 61.48, 167, 0.645, -0.03374, 16.8958, 3795.17, 230.918),
    ('Methane', 16.043, -182.5, -161.5, 190.6, 45.99, 98.6, 0.012, -0.00159, NULL, NULL, NULL);
GO
USE master;
GO
EXEC sp_detach_db 'Components';
GO
