-- Tables of the site and the master rows its screens need (MariaDB).
CREATE TABLE OTPMaster (OTPId INT AUTO_INCREMENT PRIMARY KEY, MobileNo VARCHAR(15), OTPNo VARCHAR(10), UserIp VARCHAR(50),
  CreatedDate DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE LoginMaster (UserName VARCHAR(15) PRIMARY KEY, Password VARCHAR(100) COLLATE utf8mb4_bin, ApplicantName VARCHAR(100),
  RoleId INT, UserIp VARCHAR(50), CreatedBy VARCHAR(15), CreatedDate DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE StateMaster (StateId INT PRIMARY KEY, StateName VARCHAR(50));
CREATE TABLE DistrictMaster (DistrictId INT PRIMARY KEY, StateId INT, DistrictName VARCHAR(50));
CREATE TABLE SchemeMaster (SchemeId INT PRIMARY KEY, DistrictId INT, SchemeName VARCHAR(100), ImagePath VARCHAR(200));
CREATE TABLE SchemeCategory (Categoryid INT PRIMARY KEY, SchemeId INT, Categoryname VARCHAR(50), ImagePath VARCHAR(200));
CREATE TABLE BhkType (BhkTypeId INT PRIMARY KEY, Categoryid INT, BHKName VARCHAR(20));
CREATE TABLE FloorMaster (FloorMasterId INT PRIMARY KEY, BhkTypeId INT, FloorNo VARCHAR(20), TokenAmount INT NULL);
CREATE TABLE Reservation (Reservationid INT PRIMARY KEY, Reservationname VARCHAR(50));
CREATE TABLE HorizontalCategory (HCategoryId INT PRIMARY KEY, HCategoryName VARCHAR(50));
CREATE TABLE Relation (RelationId INT PRIMARY KEY, RelationName VARCHAR(50));
CREATE TABLE RegistrationAmount (SchemeId INT, Categoryid INT, Reservationid INT, RegAmount INT, PRIMARY KEY (SchemeId, Categoryid, Reservationid));
CREATE TABLE ApplicantMaster (ApplicantId INT AUTO_INCREMENT PRIMARY KEY, ApplicantName VARCHAR(100), FatherName VARCHAR(100),
  Gender VARCHAR(10), DateOfBirth DATE, MaritalStatus VARCHAR(20), MobileNo VARCHAR(15), PanNo VARCHAR(10), ApplicantAddress VARCHAR(300),
  StateId INT, DistrictId INT, PinCode VARCHAR(6), ReservationId INT, HorizontalCategoryId INT, RegistrationAmt INT,
  NomineeName VARCHAR(100), NomineeRelationId INT, BankName VARCHAR(100), AccountHolderName VARCHAR(100), AccountNo VARCHAR(20),
  IfscCode VARCHAR(11), PaymentType VARCHAR(20), ApplicantType VARCHAR(20), SchemeId INT, SchemeCategoryId INT, BHK INT, Floor INT,
  PhotoPath VARCHAR(200), PanCardPath VARCHAR(200), ReservationCertificate VARCHAR(200), FreedomFighterCertificate VARCHAR(200),
  Horizontalcertificate VARCHAR(200), RegistrationDoc VARCHAR(200), UserIp VARCHAR(50), CreatedBy VARCHAR(15),
  CreatedDate DATETIME DEFAULT CURRENT_TIMESTAMP);

INSERT INTO StateMaster VALUES (1, 'Uttar Pradesh'), (2, 'Uttarakhand');
INSERT INTO DistrictMaster VALUES (1, 1, 'Moradabad'), (2, 1, 'Budaun'), (3, 1, 'Gonda'), (4, 1, 'Jhansi'), (5, 1, 'Bijnor'),
  (6, 1, 'Lucknow'), (7, 2, 'Dehradun'), (8, 2, 'Haridwar');
INSERT INTO SchemeMaster VALUES (4, 1, 'Moradabad Awas Yojana', '/Content/blank.png'), (5, 1, 'Moradabad Enclave', '/Content/blank.png'),
  (6, 2, 'Budaun Awas Yojana', '/Content/blank.png'), (7, 3, 'Gonda Awas Yojana', '/Content/blank.png'),
  (8, 4, 'Jhansi Awas Yojana', '/Content/blank.png'), (9, 5, 'Bijnor Awas Yojana', '/Content/blank.png');
INSERT INTO SchemeCategory VALUES (1, 4, 'EWS', '/Content/blank.png'), (2, 4, 'LIG', '/Content/blank.png'), (3, 5, 'MIG', '/Content/blank.png'),
  (4, 6, 'LIG', '/Content/blank.png'), (5, 7, 'LIG', '/Content/blank.png'), (6, 8, 'LIG', '/Content/blank.png'), (7, 9, 'LIG', '/Content/blank.png');
INSERT INTO BhkType VALUES (1, 1, '1 BHK'), (2, 1, '2 BHK'), (3, 2, '2 BHK'), (4, 3, '3 BHK'), (5, 4, '2 BHK'), (6, 5, '2 BHK'),
  (7, 6, '2 BHK'), (8, 7, '2 BHK');
-- Floor 3 has no token amount yet.
INSERT INTO FloorMaster VALUES (1, 1, 'Ground', 5000), (2, 1, 'First', 5000), (3, 1, 'Second', NULL), (4, 2, 'Ground', 7000),
  (5, 3, 'Ground', 7000), (6, 4, 'Ground', 9000), (7, 5, 'Ground', 7000), (8, 6, 'Ground', 7000), (9, 7, 'Ground', 7000), (10, 8, 'Ground', 7000);
INSERT INTO Reservation VALUES (1, 'General'), (2, 'Scheduled Caste'), (3, 'Scheduled Tribe'), (4, 'Other Backward Class');
INSERT INTO HorizontalCategory VALUES (1, 'None'), (2, 'Freedom Fighter'), (3, 'Ex-Serviceman'), (4, 'Person with Disability');
INSERT INTO Relation VALUES (1, 'Spouse'), (2, 'Son'), (3, 'Daughter'), (4, 'Father'), (5, 'Mother');
-- The general registration amount is 1000; reserved categories pay 500.
INSERT INTO RegistrationAmount SELECT c.SchemeId, c.Categoryid, r.Reservationid, IF(r.Reservationid = 1, 1000, 500)
  FROM SchemeCategory c CROSS JOIN Reservation r;
