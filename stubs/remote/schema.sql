-- Stand-in for the remote database (MariaDB here), written from the SQL of RemoteDataAccessDAL; the table
-- EMPCARD_GG_RLSB comes from src/conf/FaceDetectionRecognition/sql/EMPCARD_GG_RLSB.sql. Not the real schema.
CREATE TABLE IF NOT EXISTS face_picture (
  empno VARCHAR(20) NOT NULL PRIMARY KEY,
  card_id VARCHAR(20) NOT NULL,
  empname VARCHAR(50) NOT NULL,
  site_id VARCHAR(20),
  pic_num INT,
  feature1 BLOB, feature2 BLOB, feature3 BLOB, feature4 BLOB, feature5 BLOB,
  feature6 BLOB, feature7 BLOB, feature8 BLOB, feature9 BLOB, feature10 BLOB,
  update_time DATETIME NOT NULL,
  create_time DATETIME NOT NULL,
  disable INT NOT NULL DEFAULT 0,
  ip VARCHAR(40),
  mac VARCHAR(20)
);
CREATE TABLE IF NOT EXISTS face_white_list (
  id INT NOT NULL PRIMARY KEY,
  cardid VARCHAR(20) NOT NULL,
  cardno VARCHAR(20) NOT NULL,
  updatetime DATETIME NOT NULL,
  flag INT NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS face_recognize_log (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  device_ip VARCHAR(40),
  empNo VARCHAR(20),
  cardNo VARCHAR(20),
  empName VARCHAR(50),
  result TINYINT(1),
  description VARCHAR(200),
  triggerTime DATETIME,
  maxSimilarity VARCHAR(200),
  minSimilarity VARCHAR(200)
);
CREATE TABLE IF NOT EXISTS errorlog (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  deviceip VARCHAR(40),
  errormsg TEXT NOT NULL,
  createtime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
