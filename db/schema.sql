-- The tables and the sequence that the services read and write, for MariaDB in its Oracle mode.
SET sql_mode = 'ORACLE';

CREATE SEQUENCE RM_ATTACHMENT_SEQ;

CREATE TABLE rm_attachment (
    idattachment INT PRIMARY KEY,
    iddocument INT,
    code VARCHAR2(50),
    name VARCHAR2(255),
    originalfilename VARCHAR2(1000),
    serverfilename VARCHAR2(255),
    contenttype VARCHAR2(255),
    contentlength INT,
    validfrom DATE,
    validto DATE,
    createdby VARCHAR2(50),
    createdat DATE,
    content BLOB
);

CREATE TABLE rm_user (
    iduser INT PRIMARY KEY,
    authname VARCHAR2(100),
    surname VARCHAR2(100),
    firstname VARCHAR2(100),
    email VARCHAR2(255)
);

CREATE TABLE rm_usergrouptype (
    idusergrouptype INT PRIMARY KEY,
    code VARCHAR2(50),
    name VARCHAR2(100),
    note VARCHAR2(255)
);

CREATE TABLE rm_usergroup (
    idusergroup INT PRIMARY KEY,
    idusergrouptype INT,
    code VARCHAR2(50),
    name VARCHAR2(100),
    note VARCHAR2(255)
);

CREATE TABLE rm_useringroup (
    iduser INT,
    idusergroup INT,
    validfrom DATE,
    validto DATE
);

CREATE TABLE rm_partnertype (
    idpartnertype INT PRIMARY KEY,
    code VARCHAR2(50)
);

CREATE TABLE rm_country (
    idcountry INT PRIMARY KEY,
    name VARCHAR2(100)
);

CREATE TABLE rm_legalform (
    idlegalform INT PRIMARY KEY,
    name VARCHAR2(100)
);

CREATE TABLE rm_partner (
    idpartner INT PRIMARY KEY,
    code VARCHAR2(50),
    name VARCHAR2(255),
    surname VARCHAR2(100),
    firstname1 VARCHAR2(100),
    beforetitle VARCHAR2(50),
    aftertitle VARCHAR2(50),
    sex VARCHAR2(1),
    born DATE,
    identificationnumber VARCHAR2(20),
    identnumber VARCHAR2(20),
    taxidentnumber VARCHAR2(20),
    idpartnertype INT,
    idpartnertype2 INT,
    idcountry INT,
    idlegalform INT
);

CREATE TABLE rm_partnerex (
    idpartner INT PRIMARY KEY,
    bornplace VARCHAR2(100),
    courttype VARCHAR2(100),
    courtplace VARCHAR2(100),
    courtenclosure VARCHAR2(100),
    phone VARCHAR2(50)
);
